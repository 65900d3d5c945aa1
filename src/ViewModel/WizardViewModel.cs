/*
 * Drives a five-page wizard: it creates one DatosSuscripcion, builds every page view model around
 * that same instance and starts on the first page. The Previous and Next commands change
 * CurrentPage, which marks the old page inactive and the new one active and notifies the view.
 * Next is allowed only while the current page reports itself valid, and on the last page it raises
 * RequestClose, the same event Cancel raises.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using GlobalizedWizard.Command;
using CoffeeLibrary;
using System.ComponentModel;

namespace GlobalizedWizard.ViewModel
{
    public class WizardViewModel : INotifyPropertyChanged
    {
        private DatosSuscripcion _datosSuscripcion;
        private RelayCommand _cancelCommand;
        private WizardPageViewModelBase _currentPage;
        private RelayCommand _moveNextCommand;
        private RelayCommand _movePreviousCommand;
        private ReadOnlyCollection<WizardPageViewModelBase> _pages;

        public WizardViewModel()
        {
            // The data must exist before Pages is first read below, because CreatePages hands
            // MisDatosSuscripcion to every page and would otherwise pass them all null.
            this._datosSuscripcion = new DatosSuscripcion();
            // New local connections default to integrated security.
            this._datosSuscripcion.ConexionLocal.SeguridadIntegrada = true;
            CurrentPage = Pages[0];
        }

        /// <summary>
        /// Returns a command that cancels the wizard.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Created on first read and reused after that; Cancel has no CanExecute condition.
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand(() => this.CancelWizard());

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Raises the RequestClose event.
        /// </summary>
        void CancelWizard()
        {
            // Cancel only raises RequestClose and leaves closing to whoever handles that event.
            OnRequestClose();
        }

        /// <summary>
        /// Returns a command that moves to the previous page.
        /// </summary>
        public ICommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null)
                    _movePreviousCommand = new RelayCommand(() => this.MoveToPreviousPage(), () => this.CanMoveToPreviousPage);

                return _movePreviousCommand;
            }
        }

        bool CanMoveToPreviousPage
        {
            // False on the first page, index 0, and when CurrentPageIndex returns -1 for a null
            // page.
            get { return 0 < this.CurrentPageIndex; }
        }

        void MoveToPreviousPage()
        {
            if (this.CanMoveToPreviousPage)
                this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];
        }

        /// <summary>
        /// Returns a command that moves to the next page, or completes the wizard.
        /// </summary>
        public ICommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null)
                    _moveNextCommand = new RelayCommand(() => this.MoveToNextPage(), () => this.CanMoveToNextPage);

                return _moveNextCommand;
            }
        }

        bool CanMoveToNextPage
        {
            // Validity comes wholly from the page's own IsValid, so each page decides when Next is
            // enabled.
            get { return this.CurrentPage != null && this.CurrentPage.IsValid(); }
        }

        void MoveToNextPage()
        {
            if (this.CanMoveToNextPage)
            {
                // With five pages, indexes 0 to 4: Next on 3 moves to 4, and Next on 4 raises
                // RequestClose instead.
                if (this.CurrentPageIndex < (this.Pages.Count - 1))
                    this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                else
                    this.OnRequestClose();
            }
        }
        
        public DatosSuscripcion MisDatosSuscripcion
        {
            get { return _datosSuscripcion; }
        }

        /// <summary>
        /// Returns the active page in the workflow.
        /// </summary>
        public WizardPageViewModelBase CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                // Assigning the page already shown raises no events and changes no IsCurrentPage
                // flags.
                if (value == _currentPage)
                    return;

                // Deactivate the old page before activating the new one.
                if (_currentPage != null)
                    _currentPage.IsCurrentPage = false;

                _currentPage = value;

                if (_currentPage != null)
                    _currentPage.IsCurrentPage = true;

                OnPropertyChanged("CurrentPage");

                // IsOnLastPage is computed and has no setter, so its change has to be announced
                // here whenever the page changes.
                OnPropertyChanged("IsOnLastPage");
            }
        }

        public bool IsOnLastPage
        {
            // With five pages this is true only at index 4, where Next closes the wizard.
            get { return CurrentPageIndex == Pages.Count - 1; }
        }

        /// <summary>
        /// Returns a read-only collection of pages.
        /// </summary>
        public ReadOnlyCollection<WizardPageViewModelBase> Pages
        {
            get
            {
                // Built on first read, which happens in the constructor.
                if (_pages == null)
                    this.CreatePages();

                return _pages;
            }
        }

        // Raised when the wizard's work is done.
        public event EventHandler RequestClose;

        #region Private Helpers

        void CreatePages()
        {
            // List order is the step order, and every page receives the same DatosSuscripcion, so
            // data entered on one page is seen by the later ones.
            var list = new List<WizardPageViewModelBase>
                       	{
												new ConfigConexionViewModel(this.MisDatosSuscripcion),
                        new CrearDBEFacturaViewModel(this.MisDatosSuscripcion),
												new CrearPublicacionBDLocalViewModel(this.MisDatosSuscripcion),
                        new CrearPermisosViewModel(this.MisDatosSuscripcion),
                        new CrearSuscripcionViewModel(this.MisDatosSuscripcion)
                       	};

            _pages = new ReadOnlyCollection<WizardPageViewModelBase>(list);
        }

        /// <summary>
        /// Returns the index of the current page.
        /// </summary>
        int CurrentPageIndex
        {
            get
            {
                if (this.CurrentPage == null)
                {
                    Debug.Fail("Why is the current page null?");
                    return -1;
                }

                // Returns -1 if the current page is not in the list.
                return this.Pages.IndexOf(this.CurrentPage);
            }
        }

        /// <summary>
        /// Raises our RequestClose event so the owner knows it can close us.
        /// </summary>
        void OnRequestClose()
        {
            // The local copy keeps a handler removed between the check and the call from causing a
            // null invocation.
            EventHandler handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion // Private Helpers

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // Same local-copy pattern as OnRequestClose.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}
