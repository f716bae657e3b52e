/*
 * Saves a class-typed object under FileName and loads it back. Load may yield null.
 */
namespace Velteto.CmcSwift.Applications.Services;

public interface IDataService
{
    string FileName { get; }

    Task<T?> Load<T>()
        where T : class;

    void Save<T>(T data)
        where T : class;
}
