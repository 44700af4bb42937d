// Stands in for Prism.Navigation.PageNavigationRegistry and ViewModelLocationProvider (Prism.Forms, Prism.Core).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    /// <summary>
    /// Page types by navigation name, each with the view model registered for it (or none, and
    /// then the naming convention decides).
    /// </summary>
    internal static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, (Type View, Type ViewModel)> Pages = new Dictionary<string, (Type View, Type ViewModel)>();

        public static void Register(string name, Type viewType, Type viewModelType)
        {
            lock (Pages)
            {
                Pages[name] = (viewType, viewModelType);
            }
        }

        public static void Clear()
        {
            lock (Pages)
            {
                Pages.Clear();
            }
        }

        public static Type GetPageType(string name)
        {
            lock (Pages)
            {
                return Pages.TryGetValue(name, out var entry) ? entry.View : null;
            }
        }

        /// <summary>
        /// The name a page type was registered under; its type name when it was not.
        /// </summary>
        public static string GetPageName(Type viewType)
        {
            lock (Pages)
            {
                return Pages.FirstOrDefault(p => p.Value.View == viewType).Key ?? viewType.Name;
            }
        }

        /// <summary>
        /// The registered view model, else X.Views[.Sub].NamePage -> X.ViewModels[.Sub].NamePageViewModel
        /// in the view's assembly; null when there is none.
        /// </summary>
        public static Type GetViewModelType(Type viewType)
        {
            lock (Pages)
            {
                var registered = Pages.Values.FirstOrDefault(p => p.View == viewType && p.ViewModel != null).ViewModel;
                if (registered != null)
                {
                    return registered;
                }
            }

            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewName + suffix);
        }
    }
}
