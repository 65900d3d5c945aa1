/*
 * Checks the wizard pages' own rules by taking each page from a fresh WizardViewModel and setting
 * its flags and shared data by hand. The connection tests rely on checks that run before any login
 * succeeds: a bad password or host name, or a port that nothing listens on. The validity tests
 * toggle the Validaciones flags page by page to show which ones IsValid and the action methods
 * need, and in what order their error messages appear. The last test writes the configuration
 * folder into a unique temporary directory and reads the XML back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CoffeeLibrary;
using GlobalizedWizard.ViewModel;
using Xunit;

namespace GlobalizedWizard.Tests
{
    /// <summary>
    /// The pages as the wizard creates them, sharing one DatosSuscripcion and the real
    /// WizardFacade. None needs SQL Server.
    /// </summary>
    public class PaginasTests
    {
        static T Pagina<T>(WizardViewModel wizard) where T : WizardPageViewModelBase
        {
            // Single requires the wizard to hold exactly one page of type T; a missing or repeated
            // page fails the test here.
            return wizard.Pages.OfType<T>().Single();
        }

        static T Pagina<T>() where T : WizardPageViewModelBase
        {
            // Each call builds a new wizard, so pages taken this way share no data with one
            // another.
            return Pagina<T>(new WizardViewModel());
        }

        [Fact]
        public void ProbarConnServidor_RechazaPorcentajeYServidoresSinAlias()
        {
            var pagina = Pagina<ConfigConexionViewModel>();
            DatosConexion servidor = pagina.DatosSuscripcion.ConexionServidor;
            servidor.Servidor = "srv01.hosting.example";
            // A % in the server password is rejected first, before the host name is looked at.
            servidor.Password = "clave%1";

            Assert.False(pagina.ProbarConnServidor());
            Assert.Equal("El Password del login al Servidor no puede contener % debido a que luego no sincronizará", pagina.ErrorServer);

            servidor.Password = "clave";
            Assert.False(pagina.ProbarConnServidor());
            // A fully qualified host is refused and the message asks for its first label in upper
            // case as the alias: srv01.hosting.example gives SRV01.
            Assert.Equal("Las conexiones al SRV01 se deben realizar mediante alias \"SRV01\"", pagina.ErrorServer);

            servidor.Servidor = "CloudSql03.Hosting.Example";
            Assert.False(pagina.ProbarConnServidor());
            // Mixed case is upper-cased the same way: CloudSql03.Hosting.Example gives CLOUDSQL03.
            Assert.Equal("Las conexiones al CLOUDSQL03 se deben realizar mediante alias \"CLOUDSQL03\"", pagina.ErrorServer);
        }

        [Fact]
        public void ProbarConnServidor_SinServidorQueEscuche_MuestraLaRazon()
        {
            var pagina = Pagina<ConfigConexionViewModel>();
            DatosConexion servidor = pagina.DatosSuscripcion.ConexionServidor;
            // Port 1 on the loopback address has no listener, so the connection attempt fails and
            // its reason is shown.
            servidor.Servidor = "tcp:127.0.0.1,1";
            servidor.BaseDeDatos = "Central";
            servidor.Usuario = "sa";
            servidor.Password = "clave";
            pagina.ValidarConexionServidor = true;
            string notificado = null;
            // notificado keeps only the last property name raised, so the final assert checks that
            // ErrorServer was the last notice.
            pagina.PropertyChanged += (s, e) => notificado = e.PropertyName;

            Assert.False(pagina.ProbarConnServidor());
            Assert.False(pagina.ValidarConexionServidor);
            Assert.False(string.IsNullOrEmpty(pagina.ErrorServer));
            Assert.Equal("ErrorServer", notificado);
        }

        [Fact]
        public void ProbarConnLocal_SinSucursal_PideLaSucursal()
        {
            var pagina = Pagina<ConfigConexionViewModel>();
            pagina.ValidarConexionLocal = true;

            // With no Sucursal chosen, the local test fails before connecting, and the local flag
            // is cleared.
            Assert.False(pagina.ProbarConnLocal());
            Assert.False(pagina.ValidarConexionLocal);
            Assert.Equal("Seleccione la Sucursal", pagina.ErrorLocal);
        }

        [Fact]
        public void CadaPagina_EsValidaSoloConSusPasos()
        {
            var wizard = new WizardViewModel();

            var conexion = Pagina<ConfigConexionViewModel>(wizard);
            conexion.ValidarConexionServidor = conexion.ValidarConexionLocal = true;
            Assert.False(conexion.IsValid());
            wizard.MisDatosSuscripcion.Sucursal = new Sucursal { ID = 7, Nombre = "Centro" };
            // Both connection flags are not enough on their own; the page also needs a Sucursal on
            // the shared data.
            Assert.True(conexion.IsValid());
            conexion.ValidarConexionLocal = false;
            Assert.False(conexion.IsValid());

            var efactura = Pagina<CrearDBEFacturaViewModel>(wizard);
            efactura.ValidacionesUsusario = true;
            Assert.False(efactura.IsValid());
            efactura.OmitirPaso = true;
            // OmitirPaso makes the e-invoicing page valid even though its database was never
            // validated.
            Assert.True(efactura.IsValid());
            efactura.OmitirPaso = false;
            efactura.ValidacionesBaseDeDatos = true;
            Assert.True(efactura.IsValid());

            var local = Pagina<CrearPublicacionBDLocalViewModel>(wizard);
            local.ValidacionesBaseDeDatos = local.ValidacionesPublicacion = true;
            // ValidacionesOK follows IsValid here: the database and publication flags need the
            // user flag as well.
            Assert.False(local.IsValid());
            Assert.False(local.ValidacionesOK);
            local.ValidacionesUsusario = true;
            Assert.True(local.IsValid());
            Assert.True(local.ValidacionesOK);

            var permisos = Pagina<CrearPermisosViewModel>(wizard);
            Assert.False(permisos.IsValid());
            permisos.ValidacionesUsuario = true;
            Assert.True(permisos.IsValid());

            var suscripcion = Pagina<CrearSuscripcionViewModel>(wizard);
            suscripcion.ValidacionesSuscripcionLocal = suscripcion.ValidacionesSuscripcionServer = true;
            Assert.False(suscripcion.IsValid());
            suscripcion.ValidacionesCarpeta = true;
            Assert.True(suscripcion.IsValid());
        }

        [Fact]
        public void CrearPublicacionBDLocal_ValidaBaseDeDatosPublicacionYContrasenaEnOrden()
        {
            var pagina = Pagina<CrearPublicacionBDLocalViewModel>();
            pagina.DatosSuscripcion.Usuario = "sucursal";

            // ExisteUsuario asks for the database to be validated before it looks for the user.
            Assert.Equal("Ingrese y valide la Base de Datos", Assert.Throws<Exception>(() => pagina.ExisteUsuario()).Message);
            Assert.Equal("Ingrese Base de Datos", Assert.Throws<Exception>(() => pagina.CrearUsuario()).Message);
            pagina.ValidacionesBaseDeDatos = true;
            Assert.Equal("Ingrese Publicación", Assert.Throws<Exception>(() => pagina.CrearUsuario()).Message);
            pagina.ValidacionesPublicacion = true;
            // CrearUsuario checks the database, then the publication, then the password, each
            // message appearing only after the previous flag is set.
            Assert.Equal("Ingrese la contraseña", Assert.Throws<Exception>(() => pagina.CrearUsuario()).Message);
        }

        [Fact]
        public void ComenzarSincronizacion_ExigeSuscripcionesYCarpeta()
        {
            var pagina = Pagina<CrearSuscripcionViewModel>();
            pagina.ValidacionesSuscripcionLocal = true;
            pagina.ValidacionesCarpeta = true;

            // Both subscription flags are needed before the folder flag is even considered.
            Assert.Equal("No está finalizada la configuración de Subscripción", Assert.Throws<Exception>(() => pagina.ComenzarSincronizacion()).Message);
            pagina.ValidacionesSuscripcionServer = true;
            pagina.ValidacionesCarpeta = false;
            Assert.Equal("Debe crear la Carpeta de iPoint", Assert.Throws<Exception>(() => pagina.ComenzarSincronizacion()).Message);
            // A refused start leaves ValidacionesSincronizacion false.
            Assert.False(pagina.ValidacionesSincronizacion);
        }

        [Fact]
        public void CarpetaDeConfiguracion_SeCreaConLosDatosDados()
        {
            var pagina = Pagina<CrearSuscripcionViewModel>();
            DatosSuscripcion datos = pagina.DatosSuscripcion;
            // The GUID in N format, 32 hex digits with no hyphens, gives a folder name no other
            // run uses.
            datos.Carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            datos.Publicacion = "PubSucursales";
            datos.ConexionServidor.Servidor = "CENTRAL";
            datos.ConexionServidor.Usuario = "replicador";
            datos.ConexionLocal.Servidor = "SUCURSAL7";
            try
            {
                Assert.False(pagina.ExistsLocalConfigurationFolderAndFiles());

                pagina.CreateLocalConfigurationFolderAndFiles();

                Assert.True(pagina.ExistsLocalConfigurationFolderAndFiles());
                Assert.Equal("PubSucursales", File.ReadAllText(Path.Combine(datos.Carpeta, "Publicacion.txt")));
                var serializer = new XmlSerializer(typeof(DatosConexion));
                using (var stream = File.OpenRead(Path.Combine(datos.Carpeta, "Servidor.xml")))
                {
                    var servidor = (DatosConexion)serializer.Deserialize(stream);
                    Assert.Equal("CENTRAL", servidor.Servidor);
                    Assert.Equal("replicador", servidor.Usuario);
                }
                using (var stream = File.OpenRead(Path.Combine(datos.Carpeta, "Local.xml")))
                {
                    var local = (DatosConexion)serializer.Deserialize(stream);
                    Assert.Equal("SUCURSAL7", local.Servidor);
                    // This test never sets SeguridadIntegrada, so the true read back from
                    // Local.xml comes from the page's own data.
                    Assert.True(local.SeguridadIntegrada);
                }

                // Removing one file is enough to make the check report the folder as missing.
                File.Delete(Path.Combine(datos.Carpeta, "Local.xml"));
                Assert.False(pagina.ExistsLocalConfigurationFolderAndFiles());
            }
            finally
            {
                // Deletes recursively even when an assert failed, so no temporary folder is left
                // behind.
                if (Directory.Exists(datos.Carpeta))
                    Directory.Delete(datos.Carpeta, true);
            }
        }
    }
}
