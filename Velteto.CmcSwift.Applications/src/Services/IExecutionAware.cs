namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Marks the views that keep the test set connection; navigating to any other page disconnects.
/// </summary>
public interface IExecutionAware
{
}
