/*
 * Dialog announcing a required update to the given version. Its update button opens a Download
 * window for that version, and its close button shuts down the whole application.
 */
using CaldaVel.Models.prod;
using System;
using System.Windows;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para PleaseUpdate.xaml
    /// </summary>
    public partial class PleaseUpdate : Window
    {
        C_COFAWIN newVersionDownload;
        public PleaseUpdate(C_COFAWIN newVersion)
        {
            InitializeComponent();
            newVersionDownload = newVersion;
            lbNewVersion.Visibility = Visibility.Visible;
            // Commas are replaced by dots in the shown version, as in the Download window's file
            // name.
            atNewVersion.Text = "Nueva versión " + newVersion.Version.ToString().Replace(",", ".");
            atNewVersion2.Text = "Es necesario que actualice a esta nueva versión para poder seguir utilizando la aplicación.";
            btnUpdate.Visibility = Visibility.Visible;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            Download download = new Download(newVersionDownload);
            download.Show();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing here ends the application rather than just the dialog.
            Application.Current.Shutdown();
        }
    }
}
