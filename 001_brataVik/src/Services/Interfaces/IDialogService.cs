using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The app's own alerts and prompts.
    /// </summary>
    public interface IDialogService
    {
        Task ShowErrorAsync(string title, string message, string buttonText = "OK");

        Task ShowAppUpdateAsync();

        Task<bool> ShowLogOutPromptAsync();
    }
}
