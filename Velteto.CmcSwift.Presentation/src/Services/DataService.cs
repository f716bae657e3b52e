using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Roots;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Stores the domain root (the one object the app keeps) as JSON in the app's data folder; the serializer writes the app's
/// version into the file and refuses files older than the last compatible version.
/// </summary>
internal sealed class DataService : IDataService
{
    private readonly IAppInfoService appInfoService;

    public DataService(IAppInfoService appInfoService)
    {
        this.appInfoService = appInfoService;
    }

    public string FileName => Path.Combine(AppInfoService.DataDirectory, "CmcSwift.json");

    /// <summary>
    /// A missing file throws FileNotFoundException: the caller then starts fresh.
    /// </summary>
    public Task<T?> Load<T>() where T : class
    {
        Directory.CreateDirectory(AppInfoService.DataDirectory);
        using var stream = File.OpenRead(FileName);
        return Task.FromResult((T?)(object)CreateSerializer().Deserialize<DomainRoot>(stream));
    }

    public void Save<T>(T data) where T : class
    {
        Directory.CreateDirectory(AppInfoService.DataDirectory);
        using var stream = File.Create(FileName);
        CreateSerializer().Serialize(stream, (DomainRoot)(object)data);
    }

    private Velteto.DomainComposition.Json.DomainSerializer CreateSerializer()
    {
        return SerializerInfo.CreateSerializer(appInfoService.Version.Major, appInfoService.Version.Minor);
    }
}
