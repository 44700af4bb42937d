// Stands in for Rg.Plugins.Popup's popup navigation implementation (Rg.Plugins.Popup): pushes and pops popups on
// the main thread, gives them the application as parent, sends them Appearing/Disappearing and runs their animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object _locker = new object();
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();
        private readonly Dictionary<PopupPage, Task> _appearing = new Dictionary<PopupPage, Task>();
        private readonly Dictionary<PopupPage, Task> _disappearing = new Dictionary<PopupPage, Task>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_locker)
                    return _popupStack.ToList();
            }
        }

        /// <summary>
        /// Unlike the library, no platform renderer receives the page and no Pushing or Pushed
        /// event is raised. The page only gets the application as parent, Appearing and, when
        /// animate is true, its animation. The library also skips animations when the system has
        /// them turned off.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_locker)
            {
                if (_popupStack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

                _popupStack.Add(page);

                var task = Device.InvokeOnMainThreadAsync(async () =>
                {
                    page.Parent = Application.Current;
                    page.SendAppearing();

                    if (animate)
                        await page.AppearingAnimation();
                });
                if (!task.IsCompleted)
                    _appearing[page] = task;
                return task;
            }
        }

        public Task PopAsync(bool animate = true)
        {
            lock (_locker)
            {
                if (_popupStack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");

                return RemovePageAsync(_popupStack.Last(), animate);
            }
        }

        public Task PopAllAsync(bool animate = true)
        {
            lock (_locker)
            {
                if (_popupStack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");

                return Task.WhenAll(_popupStack.ToList().Select(page => RemovePageAsync(page, animate)));
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            lock (_locker)
            {
                if (!_popupStack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");

                // A page already on its way out is not removed twice.
                if (_disappearing.TryGetValue(page, out var removing))
                    return removing;

                _appearing.TryGetValue(page, out var appearing);
                // As in PushAsync, animate is taken as given and no Popping or Popped event is
                // raised, unlike the library.
                var task = Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (appearing != null)
                        await appearing;

                    if (animate)
                        await page.DisappearingAnimation();

                    lock (_locker)
                    {
                        _popupStack.Remove(page);
                        _appearing.Remove(page);
                        _disappearing.Remove(page);
                    }

                    page.SendDisappearing();
                    page.Parent = null;
                });
                if (!task.IsCompleted)
                    _disappearing[page] = task;
                return task;
            }
        }
    }
}
