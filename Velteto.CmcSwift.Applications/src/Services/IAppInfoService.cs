/*
 * Gives the read-only app name and version alongside settable mode and feature flags such as
 * debug, internal and safety. Because it is an INotifyPropertyChanged, bound views can follow
 * changes to those flags.
 */
using System.ComponentModel;

namespace Velteto.CmcSwift.Applications.Services;

public interface IAppInfoService : INotifyPropertyChanged
{
    string AppName { get; }

    Version Version { get; }

    string VersionString { get; }

    bool IsDebugMode { get; set; }

    bool IsInternalMode { get; set; }

    bool IsSafetyEnabled { get; set; }

    bool IsCeipEnabled { get; set; }

    bool UseAutoAssociate { get; set; }

    bool ShowAllAnalogOutputEvents { get; set; }

    bool DisableBinaryInputEventsLimit { get; set; }

    void Initialize();
}
