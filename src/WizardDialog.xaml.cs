using System.Windows;
using GlobalizedWizard.ViewModel;

namespace GlobalizedWizard
{
    /// <summary>
    /// The window that App starts. It shows the wizard and closes when the wizard asks, on Cancel
    /// and on Next of the last page.
    /// </summary>
    public partial class WizardDialog : Window
    {
        public WizardDialog()
        {
            InitializeComponent();

            var wizard = new WizardViewModel();
            wizard.RequestClose += (sender, e) => Close();
            DataContext = wizard;
        }
    }
}
