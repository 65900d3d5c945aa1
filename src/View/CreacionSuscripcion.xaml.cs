/*
 * Code-behind for the subscription creation step. Check-and-create button pairs cover the local
 * subscription, the server subscription and the local configuration folder, and a further button
 * starts synchronization. Each check handler asks the view model, shows an OK image when the item
 * exists, stores the result in a view model validation flag, and shows the create button only
 * while the item is missing. Each create handler calls the view model and then reruns its check,
 * so image, flag and button reflect the new state; every handler shows exceptions as a message
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GlobalizedWizard.ViewModel;

namespace GlobalizedWizard.View
{
    public partial class CreacionSuscripcion : UserControl
    {
        public CreacionSuscripcion()
        {
            InitializeComponent();
        }

        public CrearSuscripcionViewModel Model
        {
            get { return (CrearSuscripcionViewModel)DataContext; }
        }

        private void bSincronizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.ComenzarSincronizacion();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bTestExistsSuscriptionLocal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgSuscripcionLocalOK.Visibility = Model.ExistsSubscriptionLocal() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                // The flag is read from IsVisible rather than from the check result, and IsVisible
                // is also false when the image or an ancestor is not displayed.
                Model.ValidacionesSuscripcionLocal = imgSuscripcionLocalOK.IsVisible;
                bCreateSuscriptionLocal.Visibility = imgSuscripcionLocalOK.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Set after this view creates the server subscription, so the follow-up check does not
        /// warn about overwriting it; nothing here sets it back to false.
        /// </summary>
        public bool SubscripcionRecienCreada
        {
            get; set;
        }
        private void bTestExistsSuscrpcionInServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool existe = Model.ExisteSubscripcionEnServer();
                // Prompts only when existe is true and SubscripcionRecienCreada is false; if
                // either condition fails, the prompt is skipped.
                if (!SubscripcionRecienCreada && existe)
                {
                    if (MessageBox.Show("Ya existe la Subscripción en el Servidor con el mismo nombre de Equipo y base de datos. \r\nCrear esta suscripción eliminará TODOS los datos de la subscripción existente. Realmente desea continuar?", null, MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        // Answering No leaves the image, flag and create button unchanged.
                        return;
                    }
                }
                imgSuscripcionServerOK.Visibility = existe ? Visibility.Visible : Visibility.Collapsed;
                // Here the flag comes straight from the check result, not from IsVisible.
                Model.ValidacionesSuscripcionServer = existe;
                bCreateSubscripcionInServer.Visibility = existe ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bCreateSuscriptionLocal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.CreateSuscriptionLocal();
                // If creation leaves no subscription, the rerun check keeps the create button
                // visible.
                bTestExistsSuscriptionLocal_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bCreateSuscriptionInServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.CreateSuscriptionInServer();
                // Must be set before the check reruns, otherwise the subscription just created
                // would trigger the overwrite warning.
                SubscripcionRecienCreada = true;
                bTestExistsSuscrpcionInServer_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bTestExistsFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgFolderOK.Visibility = Model.ExistsLocalConfigurationFolderAndFiles() ? Visibility.Visible : Visibility.Collapsed;
                Model.ValidacionesCarpeta = imgFolderOK.IsVisible;
                bCreateFolder.Visibility = imgFolderOK.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void bCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.CreateLocalConfigurationFolderAndFiles();
                bTestExistsFolder_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
