/*
 * Backs the wizard step that creates the EFactura database and the company data, using both
 * connections and the database name from the shared DatosSuscripcion. Its internal methods only
 * delegate to Facade. Success is recorded in the public ValidacionesBaseDeDatos flag, which is set
 * from outside. IsValid passes when that flag is set or when the step is skipped.
 */
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    /// <summary>
    /// Paso 2 del Wizard, donde se crea la Base de Datos de EFactura y los datos de la empresa.
    /// </summary>
    public class CrearDBEFacturaViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// When true, IsValid passes whatever the database flag says.
        /// </summary>
        public bool OmitirPaso
        {
            get;
            set;
        }

        bool _validacionBaseDeDatos = false;
        bool _validacionesUsuario = false;

        public CrearDBEFacturaViewModel(DatosSuscripcion datos)
            : base(datos)
        {
        }

        /// <summary>
        /// Base de datos Local
        /// </summary>
        public bool ValidacionesBaseDeDatos
        {
            get { return _validacionBaseDeDatos; }
            set { _validacionBaseDeDatos = value; }
        }

        public bool ValidacionesUsusario
        {
            get { return _validacionesUsuario; }
            set { _validacionesUsuario = value; }
        }


        internal void CrearBaseDeDatos()
        {
            // Both connections and EfacturaDBName must already be filled in DatosSuscripcion.
            Facade.CreateDatabaseEfactura(DatosSuscripcion.ConexionLocal,DatosSuscripcion.ConexionServidor,DatosSuscripcion.EfacturaDBName);
        }

        internal bool CheckDatosEmpresa()
        {
            // This reads through the local connection only, while creating the company data uses
            // both connections.
            return Facade.ExistConfiguracionEmpresa(DatosSuscripcion.ConexionLocal, DatosSuscripcion.EfacturaDBName);
        }

        internal void CrearDatosEmpresa()
        {
            // Requires a selected Sucursal; otherwise reading Nombre throws
            // NullReferenceException.
            Facade.CreateDatosEmpresa(DatosSuscripcion.ConexionServidor, DatosSuscripcion.ConexionLocal, DatosSuscripcion.EfacturaDBName, DatosSuscripcion.Sucursal.Nombre);
        }

        internal override bool IsValid()
        {
            return OmitirPaso || ValidacionesBaseDeDatos;
        }

        public override string DisplayName
        {
            get { return "Crear DB EFactura"; }
        }
    }
}
