/*
 * Code-behind for the wizard page that checks and prepares the local database, a login and a
 * publication on the server given by DatosSuscripcion.ConexionLocal. Each Test handler asks the
 * view model or its facade whether the object exists. It then shows or hides a check mark and the
 * matching action buttons, and stores the result in a Validaciones flag on the view model. Each
 * Create or Delete handler does its work and then calls the matching Test handler, so buttons and
 * flag reflect the new state. Key handlers clear that state, and exceptions are shown in a message
 * box instead of being rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GlobalizedWizard.ViewModel;
using CoffeeLibrary;
using System.Security.Principal;
using System.Windows.Input;
using Microsoft.Win32;

namespace GlobalizedWizard.View
{
    /// <summary>
    /// Interaction logic for CrearPublicacionBDLocal.xaml
    /// </summary>
    public partial class CrearPublicacionBDLocal : UserControl
    {
        public CrearPublicacionBDLocal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext on each read, so a CrearPublicacionBDLocalViewModel must be set as the
        /// DataContext before any handler runs.
        /// </summary>
        public CrearPublicacionBDLocalViewModel Model
        {
            get { return (CrearPublicacionBDLocalViewModel)DataContext; }
        }

        private void bTestExistsDB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A blank or whitespace database name returns at once and leaves the buttons and
                // the validation flag as they were.
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.ConexionLocal.BaseDeDatos))
                    return;

                // The check mark, Delete and Backup share one visibility: all are shown when the
                // database exists and all are collapsed otherwise.
                imgDbOK.Visibility = bDeleteDatabBase.Visibility = bBackupDatabBase.Visibility = Model.Facade.ExistsDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.ConexionLocal.BaseDeDatos) ? Visibility.Visible : Visibility.Collapsed;
                // The flag is read back from the check mark's IsVisible, not taken straight from
                // the facade result.
                Model.ValidacionesBaseDeDatos = imgDbOK.IsVisible;

                // Create is the inverse, so it is offered only while the database is not found.
                bCreateDataBase.Visibility = imgDbOK.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bCreateDataBase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.ConexionLocal.BaseDeDatos))
                    return;

                Model.CrearBaseDeDatos();
                // Running the check again after creation shows the check mark, Delete and Backup
                // and hides Create.
                bTestExistsDB_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bTestExistsUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.Usuario))
                    return;

                imgUsuarioOK.Visibility = Model.ExisteUsuario() ? Visibility.Visible : Visibility.Collapsed;
                Model.ValidacionesUsusario = imgUsuarioOK.IsVisible;

                bCreateUser.Visibility = imgUsuarioOK.IsVisible
                                          ? Visibility.Collapsed
                                          : Visibility.Visible;
                // The password box and its label follow Create, so a password is asked for only
                // while the login still has to be created.
                txtContrasena.Visibility = bCreateUser.Visibility;
                txtBlockContrasena.Visibility = txtContrasena.Visibility;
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
                // Checking again after creation hides Create and the password fields once the
                // login is found.
                bTestExistsUser_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        private void bTestExistsPub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other checks, this one has no blank-value guard and runs on whatever
                // the current data holds.
                imgPubOK.Visibility = Model.ExistePublicacion() ? Visibility.Visible : Visibility.Collapsed;
                Model.ValidacionesPublicacion = imgPubOK.IsVisible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Any key event routed here collapses every database button, Create included, and clears
        /// the flag, so after editing the name the user must run the check again before creating,
        /// deleting or backing up.
        /// </summary>
        private void BorrarEstadoBD(object sender, KeyEventArgs e)
        {
            bCreateDataBase.Visibility = bDeleteDatabBase.Visibility = bBackupDatabBase.Visibility = imgDbOK.Visibility = Visibility.Collapsed;
            Model.ValidacionesBaseDeDatos = false;
        }
        /// <summary>
        /// The password box also raises this. It keeps Create and the password fields open, so the
        /// user can type the new login's password and create it.
        /// </summary>
        private void BorrarEstadoUsuario(object sender, KeyEventArgs e)
        {
            imgUsuarioOK.Visibility = Visibility.Collapsed;
            if (sender != txtContrasena)
                bCreateUser.Visibility = Visibility.Collapsed;
            Model.ValidacionesUsusario = false;
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The server name is fetched only when the data holds none, so a value already
                // present is kept when the page loads again.
                if (String.IsNullOrEmpty(Model.DatosSuscripcion.ServidorSucursal))
                {
                    var servidor = Model.Facade.GetServerName(Model.DatosSuscripcion.ConexionLocal);
                    Model.DatosSuscripcion.ServidorSucursal = servidor;
                    txtServSucursal.Text = servidor;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This renames the local branch server from its current name to the branch name
                // exactly as typed.
                Model.Facade.ChangeServerName(
                    Model.DatosSuscripcion.ConexionLocal,
                    Model.Facade.GetServerName(Model.DatosSuscripcion.ConexionLocal),
                    Model.DatosSuscripcion.ServidorSucursal);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bTestServSucursal_Click(object sender, RoutedEventArgs e)
        {
            // This only copies the stored branch server name back into the text box and makes no
            // call to the server.
            txtServSucursal.Text = Model.DatosSuscripcion.ServidorSucursal;
        }

        private void bDeleteDatabBase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The backup offer is separate from the deletion: answering No, cancelling the
                // save dialog or a failed backup still leads on to the deletion prompts.
                if (MessageBox.Show("¿Desea respaldar la base de datos antes de continuar con la eliminación?", null, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    BackupDataBase();
                }
                // Deletion needs two Yes answers in a row, and a No at either prompt ends the
                // handler with nothing changed.
                if (MessageBox.Show("Realmente desea elmiminar la base de datos", null, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    if (MessageBox.Show("Si confirma esta acción, se perderán todos los datos, ¿desea continuar?", null, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Model.Facade.DeleteDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.ConexionLocal.BaseDeDatos);
                        // After deletion the check collapses the check mark, Delete and Backup and
                        // shows Create again.
                        bTestExistsDB_Click(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bBackupDatabBase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BackupDataBase();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Catches its own exceptions, so callers see no failure from it and the delete flow goes
        /// on after an error message.
        /// </summary>
        private void BackupDataBase()
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = @"C:\";
                sfd.Filter = "Respaldos  (*.bak)|*.bak";
                sfd.RestoreDirectory = true;
                // ShowDialog returns a nullable bool, and only an explicit true, meaning a file
                // was chosen, starts the backup to that file name.
                if (sfd.ShowDialog() == true)
                {
                    Model.Facade.BackupDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.ConexionLocal.BaseDeDatos, sfd.FileName);
                    MessageBox.Show(String.Format("Respaldo guardado en {0}", sfd.FileName)); 
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void txtContrasena_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so each
            // change is copied into the data here.
            Model.DatosSuscripcion.Password = txtContrasena.Password;
        }
    }
}
