/*
 * Base class for each wizard page's view model: it holds the DatosSuscripcion given at
 * construction, tracks with change notification whether the page is the active one, and exposes
 * one facade object shared by all pages.
 */
using System.ComponentModel;
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    public abstract class WizardPageViewModelBase : INotifyPropertyChanged
    {
        private readonly DatosSuscripcion _datosSuscripcion;
        private bool _isCurrentPage;
        /// <summary>
        /// Static, so all page instances of every subclass share one facade, created on the first
        /// read of Facade.
        /// </summary>
        static IWizardFacade facadeInstance;

        /// <summary>
        /// Returns the user-friendly name of this page.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Returns true if this page is valid.
        /// </summary>
        internal abstract bool IsValid();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="datos"></param>
        protected WizardPageViewModelBase(DatosSuscripcion datos)
        {
            this._datosSuscripcion = datos;
        }

        public DatosSuscripcion DatosSuscripcion
        {
            get { return this._datosSuscripcion; }
        }

        /// <summary>
        /// gets/sets whether this page is the currently active page.
        /// </summary>
        public bool IsCurrentPage
        {
            get { return this._isCurrentPage; }
            set
            {
                // Setting the value already held raises no PropertyChanged.
                if (value == this._isCurrentPage)
                    return;

                this._isCurrentPage = value;
                this.OnPropertyChanged("IsCurrentPage");
            }
        }

        public IWizardFacade Facade
        {
            get
            {
                if (facadeInstance == null)
                    facadeInstance = new WizardFacade();

                return facadeInstance;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
