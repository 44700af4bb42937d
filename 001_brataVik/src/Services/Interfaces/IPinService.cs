using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    public interface IPinService
    {
        Task<bool> IsPinEnabled();

        /// <summary>
        /// The six decimal digits of the stored PIN.
        /// </summary>
        Task<string> GetPin();

        Task SetPin(string pin);

        void DeletePin();
    }
}
