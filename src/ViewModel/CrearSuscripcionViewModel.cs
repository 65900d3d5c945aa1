/*
 * Handles the final step: the pull subscription on the local side, the matching subscription on
 * the server, the local configuration folder and files, and then starting synchronization. Each
 * part has an Exists check and a Create method that delegates to Facade with the shared
 * DatosSuscripcion. A public flag, set from outside, records whether each part succeeded. IsValid
 * needs the folder flag and both subscription flags. ComenzarSincronizacion checks the same three
 * and throws before starting the sync agent if any of them is false.
 */
using System;
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    /// <summary>
    /// Paso 5 del Wizard, donde se crea la subscripción Pull en Local, la suscripcion en el Server y la configuración de directorios.
    /// </summary>
    public class CrearSuscripcionViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// All flags start false and change only through their setters, except
        /// ValidacionesSincronizacion, which ComenzarSincronizacion also sets.
        /// </summary>
        bool _validacionesSuscripcionLocal = false;
        bool _validacionesSuscripcionServer = false;

        bool _validacionesCarpeta = false;
        bool _validacionesSincronizacion = false;

        public CrearSuscripcionViewModel(DatosSuscripcion datos)
            : base(datos)
        {

        }

        public override string DisplayName
        {
            get { return "Crear Suscripción"; }
        }

        /// <summary>
        /// The folder is taken from DatosSuscripcion.Carpeta, and both connections and the
        /// publication are passed along with it.
        /// </summary>
        internal void CreateLocalConfigurationFolderAndFiles()
        {
            Facade.CreateLocalConfigurationFolderAndFiles(DatosSuscripcion.Carpeta, DatosSuscripcion.ConexionServidor, DatosSuscripcion.ConexionLocal, DatosSuscripcion.Publicacion);
        }

        public bool ValidacionesSuscripcionLocal
        {
            get { return _validacionesSuscripcionLocal; }
            set { _validacionesSuscripcionLocal = value; }
        }

        public bool ValidacionesSuscripcionServer
        {
            get { return _validacionesSuscripcionServer; }
            set { _validacionesSuscripcionServer = value; }
        }

        
        public bool ValidacionesCarpeta
        {
            get { return _validacionesCarpeta; }
            set { _validacionesCarpeta = value; }
        }

        public bool ValidacionesSincronizacion
        {
            get { return _validacionesSincronizacion; }
            set { _validacionesSincronizacion = value; }
        }

        internal override bool IsValid()
        {
            // ValidacionesSincronizacion is not required, so the step can be valid before
            // synchronization starts.
            return ValidacionesCarpeta && ValidacionesSuscripcionLocal && ValidacionesSuscripcionServer;
        }

        internal void ComenzarSincronizacion()
        {
            // The subscription check comes first, so when everything is missing, the subscription
            // message is the one thrown.
            if (!ValidacionesSuscripcionLocal || !ValidacionesSuscripcionServer)
            {
                throw new Exception("No está finalizada la configuración de Subscripción");
            }

            if (!ValidacionesCarpeta)
            {
                throw new Exception("Debe crear la Carpeta de iPoint");
            }

            // This flag is set only after both checks above have passed.
            ValidacionesSincronizacion = true;
            Facade.StartSyncAgent();
        }

        internal bool ExistsSubscriptionLocal()
        {
            return Facade.ExistsSubscriptionLocal(DatosSuscripcion.ConexionLocal, DatosSuscripcion.Publicacion);
         }

        public bool ExisteSubscripcionEnServer()
        {
            // Unlike the local check, this one passes both connections together with the
            // publication.
            return Facade.ExistsSubscriptionInServer(DatosSuscripcion.ConexionServidor, DatosSuscripcion.ConexionLocal, DatosSuscripcion.Publicacion);
        }

        internal void CreateSuscriptionInServer()
        {
            // Only the branch Nombre goes to the server, while the local call below gets ID,
            // Nombre and the FTP choice. Both read Sucursal, which must not be null.
            Facade.CreateSuscriptionInServer(DatosSuscripcion.ConexionServidor, DatosSuscripcion.ConexionLocal, DatosSuscripcion.Publicacion, DatosSuscripcion.Sucursal.Nombre);
        }

        internal void CreateSuscriptionLocal()
        {
           Facade.CreateSuscriptionLocal(DatosSuscripcion.ConexionServidor, DatosSuscripcion.ConexionLocal, DatosSuscripcion.Publicacion, DatosSuscripcion.Sucursal.ID, DatosSuscripcion.Sucursal.Nombre,DatosSuscripcion.SincronizarPorFTP);
        }

        internal bool ExistsLocalConfigurationFolderAndFiles()
        {
            return Facade.ExistsLocalConfigurationFolderAndFiles(DatosSuscripcion.Carpeta);
        }
    }
}
