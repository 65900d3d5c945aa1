/*
 * Code-behind for the permissions step. It checks whether the subscription's server user exists on
 * the server connection and shows a create button while it does not. When no user name is set, it
 * fills in a default built from the machine name and Windows user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GlobalizedWizard.ViewModel;

namespace GlobalizedWizard.View
{
    public partial class CrearPermisos : UserControl
    {
        public CrearPermisos()
        {
            InitializeComponent();
        }

        public CrearPermisosViewModel Model
        {
            get { return (CrearPermisosViewModel)DataContext; }
        }

        private void bTestExistsUsServ_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgUsServOK.Visibility = Model.Facade.ExistsUser(Model.DatosSuscripcion.ConexionServidor, Model.DatosSuscripcion.UsuarioServidor) ? Visibility.Visible : Visibility.Collapsed;
                Model.ValidacionesUsuario = imgUsServOK.IsVisible;
                bCreateUser.Visibility = imgUsServOK.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bCreateUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.CrearUsuario();
                // Rerunning the check refreshes the image, the flag and the create button after
                // creation.
                bTestExistsUsServ_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

       private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(Model.DatosSuscripcion.UsuarioServidor))
            {
                // The default name is machine, backslash, user, e.g. MACHINE and USER give
                // MACHINE\USER; a name that is already set is left alone.
                var usuario = Model.Facade.GetCurrentMachineName() + "\\" + Model.Facade.GetCurrentWindowsUser();
                Model.DatosSuscripcion.UsuarioServidor = usuario;
                lblUsuario.Text = usuario;
            }
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            // Validation passes if the box is ticked or the user was found, so ticking it stands
            // in for a successful existence check.
            Model.ValidacionesUsuario = checkBox1.IsChecked.Value || imgUsServOK.IsVisible;            
        }
    }
}
