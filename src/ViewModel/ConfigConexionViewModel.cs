/*
 * Validates the first wizard step: the server connection, and the local connection together with a
 * chosen branch, both read from the shared DatosSuscripcion given to the base class.
 * ProbarConnServidor and ProbarConnLocal each set one validation flag and one error message.
 * IsValid passes only when both flags are true and a Sucursal is selected. LoadSucursales builds
 * the branch list through the server connection, so the server settings must be filled in before
 * it is called.
 */
using System;
using System.Collections.Generic;
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    /// <summary>
    /// Paso 1 del Wizard, donde se prueba la conexion con el Servidor.
    /// </summary>
    public class ConfigConexionViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Each starts false, so the step stays invalid until both tests have passed or a setter
        /// changes them.
        /// </summary>
        bool _validarConexionLocal;
        bool _validarConexionServidor;

        /// <summary>
        /// These messages come from the last test run; only the Probar methods raise change
        /// notifications for them.
        /// </summary>
        public string ErrorServer { get; set; }
        public string ErrorLocal { get; set; }
        public List<Sucursal> ListaSucursales { get; set; }


        public ConfigConexionViewModel(DatosSuscripcion datos)
            : base(datos)
        {
        }

        public override string DisplayName
        {
            get { return "Configuración Conexión"; }
        }

        public bool ValidarConexionServidor
        {
            get { return _validarConexionServidor; }
            set { _validarConexionServidor = value; }
        }

        public bool ValidarConexionLocal
        {
            get { return _validarConexionLocal; }
            set { _validarConexionLocal = value; }
        }

    
        public void LoadSucursales()
        {
            // The notification is raised by hand because the auto-property setter raises none.
            ListaSucursales = Facade.GetSucursales(Facade.GetSQLConnection(DatosSuscripcion.ConexionServidor, true));
            OnPropertyChanged("ListaSucursales");
        }

        internal override bool IsValid()
        {
            Console.WriteLine(DatosSuscripcion.Sucursal);
            // Example: both tests passed but no branch chosen gives false.
            return ValidarConexionLocal && ValidarConexionServidor && DatosSuscripcion.Sucursal != null;
        }

        public bool ProbarConnServidor()
        {
            // The checks run in order and the first match wins. The server is contacted only when
            // none of them match, so a rejected password or host name never reaches it.
            if (DatosSuscripcion.ConexionServidor.Password.Contains("%"))
            {
                //Error que no se puede sincronizar dado que en el password de conexion existe un caracter que no se puede sincronizar
                ValidarConexionServidor = false;
                ErrorServer = "El Password del login al Servidor no puede contener % debido a que luego no sincronizará";
            }
            else if (DatosSuscripcion.ConexionServidor.Servidor.ToUpper().Contains("SRV01.HOSTING.EXAMPLE"))
            {
                // ToUpper makes the host match case-insensitive. The full host name is refused,
                // and the message asks for the short alias instead.
                ValidarConexionServidor = false;
                ErrorServer = "Las conexiones al SRV01 se deben realizar mediante alias \"SRV01\"";

            }
            else if (DatosSuscripcion.ConexionServidor.Servidor.ToUpper().Contains("CLOUDSQL03.HOSTING.EXAMPLE"))
            {
                ValidarConexionServidor = false;
                ErrorServer = "Las conexiones al CLOUDSQL03 se deben realizar mediante alias \"CLOUDSQL03\"";

            }
            else
            {
                // The flag and the message come straight from the returned pair.
                Tuple<bool, string> result = Facade.TestConection(DatosSuscripcion.ConexionServidor, true, false);
                ValidarConexionServidor = result.Item1;
                ErrorServer = result.Item2;
            }
            // This is raised on every branch so the view refreshes the message. The flag itself
            // raises no notification.
            OnPropertyChanged("ErrorServer");
            return ValidarConexionServidor;
        }


        public bool ProbarConnLocal()
        {

            // Without a branch the local connection is not tested, and the step fails at once.
            if (DatosSuscripcion.Sucursal == null)
            {
                ValidarConexionLocal = false;
                ErrorLocal = "Seleccione la Sucursal";
            }
            else
            {
                Tuple<bool, string> result = Facade.TestConection(DatosSuscripcion.ConexionLocal, false, true);
                ValidarConexionLocal = result.Item1;
                ErrorLocal = result.Item2;
            }
            OnPropertyChanged("ErrorLocal");
            // When a branch is present, the result is just the test outcome.
            return ValidarConexionLocal &&  DatosSuscripcion.Sucursal != null;
        }

    }
}
