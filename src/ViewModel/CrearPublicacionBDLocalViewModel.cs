/*
 * Backs the wizard step that creates the local database and the local user, and checks the
 * publication on the server, all using the shared DatosSuscripcion. Three public flags record each
 * part, and Validar combines them into ValidacionesOK, which IsValid returns. ExisteUsuario and
 * CrearUsuario refuse to run until the database flag is set. CrearUsuario also needs the
 * publication flag and a password, so the database and publication must be handled first.
 */
using System;
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    /// <summary>
    /// Paso 3 del Wizard, donde se crea la Base de Datos Local, el Usuario y la Publicacion en Server.
    /// </summary>
    public class CrearPublicacionBDLocalViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// This is refreshed only by Validar, so read it after calling Validar.
        /// </summary>
        bool _validacionesOK = false;
        bool _validacionBaseDeDatos = false;
        bool _validacionesPublicacion = false;
        bool _validacionesUsuario = false;

        public CrearPublicacionBDLocalViewModel(DatosSuscripcion datos)
            : base(datos)
        {
        }

        public override string DisplayName
        {
            get { return "Base de Datos Local"; }
        }

        /// <summary>
        /// Base de datos Local
        /// </summary>
        public bool ValidacionesBaseDeDatos
        {
            get { return _validacionBaseDeDatos; }
            set { _validacionBaseDeDatos = value; }
        }

        /// <summary>
        /// Publicacion
        /// </summary>
        public bool ValidacionesPublicacion
        {
            get { return _validacionesPublicacion; }
            set { _validacionesPublicacion = value; }
        }

        /// <summary>
        /// Usuario
        /// </summary>
        public bool ValidacionesUsusario
        {
            get { return _validacionesUsuario; }
            set { _validacionesUsuario = value; }
        }

        internal override bool IsValid()
        {
            return Validar();
        }

        public bool Validar()
        {
            // All three parts must be true; for example, database and user done but no publication
            // gives false.
            ValidacionesOK = ValidacionesBaseDeDatos && ValidacionesPublicacion && ValidacionesUsusario;
            return ValidacionesOK;
        }

        public bool ExistePublicacion()
        {
            return Facade.ExistsPublicationInServer(DatosSuscripcion.ConexionServidor, DatosSuscripcion.Publicacion);
        }

        public bool ExisteUsuario()
        {
            // This throws rather than returning false, so callers must catch the exception to show
            // its message.
            if (!ValidacionesBaseDeDatos) throw new Exception("Ingrese y valide la Base de Datos");

            return Facade.ExistsUser(DatosSuscripcion.ConexionLocal, DatosSuscripcion.Usuario);
        }

        public bool ValidacionesOK
        {
            get { return _validacionesOK; }
            set { _validacionesOK = value; }
        }

        internal void CrearBaseDeDatos()
        {
            // Requires a selected Sucursal; otherwise reading ID throws NullReferenceException.
            Facade.CreateDatabase(DatosSuscripcion.ConexionLocal, DatosSuscripcion.ConexionServidor, DatosSuscripcion.Sucursal.ID, DatosSuscripcion.Publicacion);
        }

        internal void CrearUsuario()
        {
            if (!ValidacionesBaseDeDatos) throw new Exception("Ingrese Base de Datos");
            if (!ValidacionesPublicacion) throw new Exception("Ingrese Publicación");
            if (string.IsNullOrEmpty(DatosSuscripcion.Password)) throw new Exception("Ingrese la contraseña");
            // The local connection's BaseDeDatos is passed as the target database, together with
            // the EFactura database name.
            Facade.CreateUser(DatosSuscripcion.ConexionLocal, DatosSuscripcion.ConexionLocal.BaseDeDatos, DatosSuscripcion.Usuario, DatosSuscripcion.Password, DatosSuscripcion.EfacturaDBName);
        }
    }
}
