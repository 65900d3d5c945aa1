/*
 * Sets the default Language of every framework element to the current culture at startup.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace GlobalizedWizard
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Doing this before base.OnStartup lets elements created afterwards pick up this
            // default.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            base.OnStartup(e);
        }
    }
}
