// Stands in for Prism.DryIoc.PrismApplication (Prism.Forms' PrismApplicationBase with the DryIoc container).
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    /// <summary>
    /// Runs Prism's start-up in its order: container, required types, the platform's types, the
    /// application's types, then OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        protected PrismApplication(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ModalPopped += OnModalPopped;
            // Prism configures its ViewModelLocator before this step, and this stub skips that.
            Initialize();
            OnInitialized();
        }

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected virtual IContainerExtension CreateContainerExtension()
        {
            if (PrismContainerExtension.Current == null)
            {
                PrismContainerExtension.Init();
            }

            return PrismContainerExtension.Current;
        }

        /// <summary>
        /// This is empty and optional here, whereas Prism declares RegisterTypes abstract.
        /// </summary>
        protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected abstract void OnInitialized();

        private void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            (_containerExtension as PrismContainerExtension)?.Reset();
            PageNavigationRegistry.Clear();
            ContainerLocator.SetContainerExtension(_containerExtension);

            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            // Prism then sets up the module catalog and initializes modules, and this stub does
            // neither.
            RegisterTypes(_containerExtension);

            NavigationService = _containerExtension.Resolve<INavigationService>();
        }

        private void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<INavigationService>(new PageNavigationService(_containerExtension, this));
        }

        /// <summary>
        /// A modal page closed by the device (back button) gets the same calls as GoBackAsync.
        /// </summary>
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (PageNavigationService.NavigationSource == PageNavigationSource.Device)
            {
                PageUtilities.HandleSystemGoBack(e.Modal, PageUtilities.GetCurrentPage(MainPage));
            }
        }
    }
}
