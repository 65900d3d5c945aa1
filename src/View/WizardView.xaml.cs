using System.Windows;
using System.Windows.Controls;

namespace GlobalizedWizard.View
{
    /// <summary>
    /// Interaction logic for WizardView.xaml
    /// </summary>
    public partial class WizardView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML: the list of steps, the current page shown through
        /// the page templates, and the buttons, all bound to the WizardViewModel of WizardDialog.
        /// </summary>
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
