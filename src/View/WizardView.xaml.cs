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
        /// The code-behind only loads the XAML, which declares an empty grid.
        /// </summary>
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
