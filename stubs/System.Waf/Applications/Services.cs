// Stand-in for WAF (System.Waf.Applications.Services): user settings, only the members the project calls.
using System.Runtime.Serialization;

namespace System.Waf.Applications.Services;

/// <summary>Base of a settings class: defaults are set on creation and before deserialization.</summary>
[DataContract]
public abstract class UserSettingsBase
{
    protected UserSettingsBase()
    {
        SetDefaultValues();
    }

    protected abstract void SetDefaultValues();

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context) => SetDefaultValues();
}

/// <summary>Gives the settings object of a type; the same instance on every call.</summary>
public interface ISettingsService
{
    T Get<T>() where T : UserSettingsBase, new();
}
