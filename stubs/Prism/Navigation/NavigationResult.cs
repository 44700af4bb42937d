// Stands in for Prism.Navigation.NavigationResult (Prism.Forms).
using System;

namespace Prism.Navigation
{
    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }
}
