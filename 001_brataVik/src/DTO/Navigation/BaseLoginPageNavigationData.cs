/*
 * Navigation payload shared by login-flow pages, carrying the user name and chosen country.
 */
using Prism.Navigation;

using brataVik.Models;
using brataVik.Enum;

namespace brataVik.DTO.Navigation
{
    public class BaseLoginPageNavigationData : IAppNavigationData
    {
        public string Username { get; set; }

        public Country Country { get; set; }
    }
}
