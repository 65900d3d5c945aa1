/*
 * Code-behind for a wizard step that checks, creates, backs up and deletes a local invoicing
 * database and creates its company data, showing each result by toggling button and image
 * visibility. Every action calls the view model or its Facade with the subscription's local
 * connection and database name, then re-derives the view state, often by rerunning the existence
 * test handler. The visibility of imgDbOK and imgDatosEmpresaOK acts as shared state:
 * ValidacionesBaseDeDatos is set from both being visible, or from the skip check box. Errors from
 * the database actions are caught and shown in a message box.
 */
using System.Windows.Controls;
using System.Windows;
using GlobalizedWizard.ViewModel;
using System;
using System.Windows.Input;

namespace GlobalizedWizard.View
{
    /// <summary>
    /// Interaction logic for CrearDBEFactura.xaml
    /// </summary>
    public partial class CrearDBEFactura : UserControl
    {
        public CrearDBEFactura()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every handler reads its state through this cast of DataContext, so it yields null when
        /// no DataContext is set.
        /// </summary>
        public CrearDBEFacturaViewModel Model 
        { 
            get
            {                 
                return (CrearDBEFacturaViewModel)this.DataContext;                               
            }
        }

        private void bTestExistsDB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A blank database name returns at once and leaves the current visibility
                // untouched.
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.EfacturaDBName))
                    return;

                // One existence query drives the delete button, the backup button and the OK image
                // together, so they are either all visible or all collapsed.
                bDeleteDatabBase.Visibility = bBackupDatabBase.Visibility = imgDbOK.Visibility =
                    Model.Facade.ExistsDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.EfacturaDBName)
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                // The OK image's visibility stands for the test result, so the create button
                // appears only when that image is not visible.
                bCreateDataBase.Visibility = imgDbOK.IsVisible ? Visibility.Collapsed : Visibility.Visible;
                // Each test hides the company status, so company data must be confirmed again
                // through the company buttons after every database test.
                imgDatosEmpresaOK.Visibility = bCreateEmpresa.Visibility = Visibility.Collapsed;                                                               

                // With the company image collapsed just above, the flag can become true again only
                // through the company buttons or the skip check box.
                Model.ValidacionesBaseDeDatos = ( imgDbOK.IsVisible && imgDatosEmpresaOK.IsVisible );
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
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.EfacturaDBName))
                    return;

                Model.CrearBaseDeDatos();                
                // Rerunning the test handler refreshes every button for the newly created
                // database.
                bTestExistsDB_Click(sender,e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }            
        }

        /// <summary>
        /// Any key event hides the database and company buttons and clears the step flag, forcing a
        /// new test before the step can validate.
        /// </summary>
        private void BorrarEstadoBD(object sender, KeyEventArgs e)
        {
            bCreateDataBase.Visibility = bDeleteDatabBase.Visibility = bBackupDatabBase.Visibility =  imgDbOK.Visibility = Visibility.Collapsed;
            bCreateEmpresa.Visibility = Visibility.Collapsed;              
            Model.ValidacionesBaseDeDatos = false;
        }

        /// <summary>
        /// The flow offers an optional backup, then asks for two confirmations. Answering No at
        /// either confirmation ends the method without deleting anything.
        /// </summary>
        private void bDeleteDatabBase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show("¿Desea respaldar la base de datos antes de continuar con la eliminación?"
                                             , null, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // A cancelled save dialog still continues to the delete prompts, but an
                    // exception from the backup skips deletion and goes to the catch.
                    BackupDataBase();
                }

                result = MessageBox.Show("Realmente desea elmiminar la base de datos"
                                             , null, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    result = MessageBox.Show("Si confirma esta acción, se perderán todos los datos, ¿desea continuar?"
                                                , null, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        Model.Facade.DeleteDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.EfacturaDBName);
                        // The re-test then collapses the delete and backup buttons and shows the
                        // create button again.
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

        private void BackupDataBase()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = @"C:\";
            dlg.Filter = "Respaldos  (*.bak)|*.bak";
            dlg.RestoreDirectory = true;
            
            // ShowDialog returns a nullable bool, so a cancel or a null result skips the backup.
            // The confirmation message appears only after the Facade call returns.
            if (dlg.ShowDialog() == true)
            {
                Model.Facade.BackupDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.EfacturaDBName, dlg.FileName);
                MessageBox.Show(string.Format("Respaldo guardado en {0}",dlg.FileName));
            }
        }

        private void bCreateEmpresa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Company data is created or checked only when a database name is set and that
                // database exists.
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.EfacturaDBName)
                    || !Model.Facade.ExistsDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.EfacturaDBName))
                    return;

                Model.CrearDatosEmpresa();
                bCreateEmpresa.Visibility = Visibility.Collapsed;
                imgDatosEmpresaOK.Visibility = Visibility.Visible;
                Model.ValidacionesBaseDeDatos = (imgDbOK.IsVisible && imgDatosEmpresaOK.IsVisible);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }            
        }

        private void bRefreshEmpresa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Model.DatosSuscripcion.EfacturaDBName)
                    || !Model.Facade.ExistsDataBase(Model.DatosSuscripcion.ConexionLocal, Model.DatosSuscripcion.EfacturaDBName))
                    return;

                // The check result decides which of the create button and the OK image is shown,
                // and exactly one of them is visible afterwards.
                if (Model.CheckDatosEmpresa())
                {
                    bCreateEmpresa.Visibility = Visibility.Collapsed;
                    imgDatosEmpresaOK.Visibility = Visibility.Visible;
                }
                else
                {
                    bCreateEmpresa.Visibility = Visibility.Visible;
                    imgDatosEmpresaOK.Visibility = Visibility.Collapsed;                    
                }
                Model.ValidacionesBaseDeDatos = (imgDbOK.IsVisible && imgDatosEmpresaOK.IsVisible);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        
        private void cOmitirPaso_Checked(object sender, RoutedEventArgs e)
        {
            // A checked box makes the step valid whatever the database checks say; otherwise the
            // flag falls back to both status images being visible.
            Model.ValidacionesBaseDeDatos = (sender as CheckBox).IsChecked.Value  || ( imgDbOK.IsVisible && imgDatosEmpresaOK.IsVisible);
        }

    }
}
