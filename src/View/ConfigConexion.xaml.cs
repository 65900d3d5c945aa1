/*
 * Code-behind for the connection settings step. It tests the server and local connections through
 * the view model and shows an OK or error icon for each. Whenever an input that affects a
 * connection changes, two reset methods hide those icons, clear the view model's validation flag
 * and error text, and show or collapse the credential fields according to their checkbox.
 * Passwords are copied into the view model by hand from the password change events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GlobalizedWizard.ViewModel;

namespace GlobalizedWizard.View
{
    public partial class ConfigConexion : UserControl
    {
        public ConfigConexion()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext on each access, so it is null until a DataContext is set, which is why
        /// the reset methods check it; a DataContext of another type makes the cast throw.
        /// </summary>
        public ConfigConexionViewModel Model
        {
            get { return (ConfigConexionViewModel)DataContext; }
        }

        private void BtnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.ProbarConnServidor())
                {
                    iconoERROR.Visibility = System.Windows.Visibility.Hidden;
                    iconoOK.Visibility = System.Windows.Visibility.Visible;
                    // Branches are loaded only after a successful server test, and only after the
                    // icons have already switched.
                    Model.LoadSucursales();
                }
                else
                {
                    iconoOK.Visibility = System.Windows.Visibility.Hidden;
                    iconoERROR.Visibility = System.Windows.Visibility.Visible;
                    // Clears any branch list loaded by an earlier successful test.
                    Model.ListaSucursales = null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from both the test and LoadSucursales end here; if LoadSucursales
                // throws, the OK icon is already showing.
                MessageBox.Show(ex.Message);
            }
        }

        private void BtnTestConnection2_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the server test, exceptions from ProbarConnLocal are not caught in this
            // handler, and branch data is left untouched.
            if (Model.ProbarConnLocal())
            {
                icono2ERROR.Visibility = System.Windows.Visibility.Hidden;
                icono2OK.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                icono2OK.Visibility = System.Windows.Visibility.Hidden;
                icono2ERROR.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void BorrarEstadoConecionServidor(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ResetServerObjects();
        }

        private void BorrarEstadoConecionLocal(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ResetLocalObjects();
        }

        private void CheckBoxLocal_Changed(object sender, RoutedEventArgs e)
        {
            ResetLocalObjects();
        }

        private void ResetLocalObjects()
        {
            if (Model == null) return;

            // Hides both icons and drops the validated flag, so the local connection has to be
            // tested again after any change.
            icono2ERROR.Visibility = icono2OK.Visibility = System.Windows.Visibility.Hidden;
            Model.ValidarConexionLocal = false;
            Model.ErrorLocal = "";

            // Credential fields show only when the checkbox is explicitly unchecked: IsChecked
            // false gives Visible, while true or null (indeterminate) gives Collapsed.
            lblLocalUserName.Visibility =
            txtLocalUserName.Visibility =
            lblLocalUserPassword.Visibility =
            txtLocalUserPassword.Visibility = CheckBoxLocal.IsChecked == false ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CheckBoxServer_Checked(object sender, RoutedEventArgs e)
        {
            ResetServerObjects();
        }

        private void ResetServerObjects()
        {
            if (Model == null) return;

            iconoERROR.Visibility = iconoOK.Visibility = System.Windows.Visibility.Hidden;
            Model.ValidarConexionServidor = false;

            LblSecurityUserName.Visibility =
            txtSecurityUserName.Visibility =
            LblSecurityPassword.Visibility =
            txtSecurityPassword.Visibility = CheckBoxServer.IsChecked == false ? Visibility.Visible : Visibility.Collapsed;
                        
            Model.ErrorServer = "";
        }

        private void CheckBoxLocal_Checked(object sender, RoutedEventArgs e)
        {
            ResetLocalObjects();
        }

        private void cmbSucursales_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (Model == null) return;
            
            // Choosing another branch invalidates the local test but, unlike ResetLocalObjects,
            // leaves ErrorLocal and the credential fields as they are.
            icono2ERROR.Visibility = icono2OK.Visibility = System.Windows.Visibility.Hidden;
            Model.ValidarConexionLocal = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings icons, flags and credential field visibility in line with the initial
            // checkbox states once the control is shown.
            ResetServerObjects();
            ResetLocalObjects();
        }

        private void txtSecurityPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be data-bound, so each change is copied into the server
            // connection data; Model is not null-checked here.
            Model.DatosSuscripcion.ConexionServidor.Password = txtSecurityPassword.Password;
        }

        private void txtLocalUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Same copy for the local connection password.
            Model.DatosSuscripcion.ConexionLocal.Password = txtLocalUserPassword.Password;
        }
    }
}
