using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Version details and the debug report.
    /// </summary>
    public interface IDebugInfoService
    {
        string GetAppVersion();

        string GetLastBuildDateTime();

        Task SendDebugInfo();
    }
}
