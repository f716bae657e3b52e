using System.Runtime.Serialization;
using System.Waf.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Keeps one settings object per type, read from and written to an XML file of that type's name
/// in the app's data folder. The objects are written when the service is disposed, that is when
/// the app's container ends, and when the app goes to sleep.
/// </summary>
public sealed class SettingsService : ISettingsService, IDisposable
{
    private readonly Dictionary<Type, object> settings = [];

    public T Get<T>() where T : UserSettingsBase, new()
    {
        if (!settings.TryGetValue(typeof(T), out var value))
        {
            value = Load<T>();
            settings.Add(typeof(T), value);
        }

        return (T)value;
    }

    public void Save()
    {
        Directory.CreateDirectory(AppInfoService.DataDirectory);
        foreach (var (type, value) in settings)
        {
            using var stream = File.Create(GetFileName(type));
            new DataContractSerializer(type).WriteObject(stream, value);
        }
    }

    public void Dispose() => Save();

    /// <summary>
    /// A missing or unreadable file gives the defaults.
    /// </summary>
    private static T Load<T>() where T : UserSettingsBase, new()
    {
        try
        {
            using var stream = File.OpenRead(GetFileName(typeof(T)));
            return (T?)new DataContractSerializer(typeof(T)).ReadObject(stream) ?? new T();
        }
        catch (Exception ex) when (ex is IOException or SerializationException or UnauthorizedAccessException)
        {
            return new T();
        }
    }

    private static string GetFileName(Type type) => Path.Combine(AppInfoService.DataDirectory, type.Name + ".xml");
}
