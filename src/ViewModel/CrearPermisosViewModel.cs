/*
 * Drives the permissions step: CrearUsuario asks Facade to create a user on the server from the
 * local user named in DatosSuscripcion.UsuarioServidor, and IsValid passes only once
 * ValidacionesUsuario has been set to true from outside.
 */
using CoffeeLibrary;

namespace GlobalizedWizard.ViewModel
{
    /// <summary>
    /// Paso 4 del Wizard, donde se crean los permisos en el Servidor.
    /// </summary>
    public class CrearPermisosViewModel : WizardPageViewModelBase
    {

        public CrearPermisosViewModel(DatosSuscripcion datos)
            : base(datos)
        {
        }

        public override string DisplayName
        {
            get { return "Crear Permisos"; }
        }

        internal override bool IsValid()
        {
            return ValidacionesUsuario;
        }

        public bool ValidacionesUsuario
        { get; set; }

        internal void CrearUsuario()
        {
            Facade.CreateUserOnServerFromLocalUser(DatosSuscripcion.ConexionServidor, DatosSuscripcion.UsuarioServidor);
        }
    }
}
