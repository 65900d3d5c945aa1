/*
 * Walks the wizard through all five pages in their fixed order with the real page types. Next
 * stays blocked until the current page's flags make it valid, Previous returns to the earlier
 * page, and RequestClose is raised by Next on the last page and by Cancel. A counter on
 * RequestClose checks how many times the wizard asks to close.
 */
using System.Linq;
using CoffeeLibrary;
using GlobalizedWizard.ViewModel;
using Xunit;

namespace GlobalizedWizard.Tests
{
    public class WizardViewModelTests
    {
        [Fact]
        public void Wizard_RecorreSusCincoPaginasEnOrden()
        {
            var wizard = new WizardViewModel();
            Assert.Equal(
                new[] { typeof(ConfigConexionViewModel), typeof(CrearDBEFacturaViewModel), typeof(CrearPublicacionBDLocalViewModel), typeof(CrearPermisosViewModel), typeof(CrearSuscripcionViewModel) },
                wizard.Pages.Select(pagina => pagina.GetType()));
            int cierres = 0;
            wizard.RequestClose += (sender, e) => cierres++;

            Assert.True(wizard.Pages[0].IsCurrentPage);
            Assert.False(wizard.MovePreviousCommand.CanExecute(null));
            // The first page starts invalid, so Next is disabled and Previous has no earlier page
            // to go to.
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            // Executing Next while it is disabled leaves the current page unchanged.
            wizard.MoveNextCommand.Execute(null);
            Assert.Same(wizard.Pages[0], wizard.CurrentPage);

            var conexion = (ConfigConexionViewModel)wizard.Pages[0];
            conexion.ValidarConexionServidor = conexion.ValidarConexionLocal = true;
            wizard.MisDatosSuscripcion.Sucursal = new Sucursal { ID = 7, Nombre = "Centro" };
            wizard.MoveNextCommand.Execute(null);
            Assert.Same(wizard.Pages[1], wizard.CurrentPage);
            Assert.False(wizard.Pages[0].IsCurrentPage);
            wizard.MovePreviousCommand.Execute(null);
            Assert.Same(wizard.Pages[0], wizard.CurrentPage);

            ((CrearDBEFacturaViewModel)wizard.Pages[1]).OmitirPaso = true;
            var local = (CrearPublicacionBDLocalViewModel)wizard.Pages[2];
            local.ValidacionesBaseDeDatos = local.ValidacionesPublicacion = local.ValidacionesUsusario = true;
            ((CrearPermisosViewModel)wizard.Pages[3]).ValidacionesUsuario = true;
            var suscripcion = (CrearSuscripcionViewModel)wizard.Pages[4];
            suscripcion.ValidacionesSuscripcionLocal = suscripcion.ValidacionesSuscripcionServer = suscripcion.ValidacionesCarpeta = true;
            // Every page was made valid beforehand, so each Next moves one page on, and
            // IsOnLastPage stays false until the fifth page is reached.
            for (int i = 1; i < wizard.Pages.Count; i++)
            {
                Assert.False(wizard.IsOnLastPage);
                wizard.MoveNextCommand.Execute(null);
                Assert.Same(wizard.Pages[i], wizard.CurrentPage);
            }
            Assert.True(wizard.IsOnLastPage);
            Assert.Equal(0, cierres);

            // Next on the last page closes the wizard instead of moving on, raising RequestClose
            // once.
            wizard.MoveNextCommand.Execute(null);
            Assert.Equal(1, cierres);
            // Cancel raises RequestClose on its own, so the count reaches 2.
            wizard.CancelCommand.Execute(null);
            Assert.Equal(2, cierres);
        }
    }
}
