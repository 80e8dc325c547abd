/*
 * Downloads an update installer for a given version and lets the user run it. The constructor
 * disables the update button on each open Main window, builds the local file path and starts an
 * asynchronous download. Progress and completion events then drive the labels. The install button
 * launches the saved file and ends this process, while the close button re-enables Main's update
 * button before closing.
 */
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows;
using System.Windows.Shell;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para Download.xaml
    /// </summary>
    public partial class Download : Window
    {
        private WebClient webClient;
        /// <summary>
        /// Full path of the installer, set in the constructor before the download starts and reused
        /// by the install button.
        /// </summary>
        string FullFile;

        /// <summary>
        /// Started when the download begins and reset on completion or cancel; its elapsed time is
        /// the divisor for the speed label.
        /// </summary>
        Stopwatch sw = new Stopwatch();

        public Download(C_COFAWIN syvodexVersion)
        {
            InitializeComponent();

            // Main's update button stays disabled for as long as this window is open, until
            // btnUpdateClose_Click re-enables it.
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Main))
                {
                    (window as Main).btnUpdate.IsEnabled = false;
                }
            }


            //Directorio para guardar la actualización
            string basePath = Tools.getBasePath() + Constants.UpdateFolder;
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }

            // Commas become dots, so a version that prints as 2,1 yields a file name ending in
            // _2.1 followed by the extension.
            string version = syvodexVersion.Version.ToString().Replace(",", ".");
            //Nombre del instalador a descargar
            this.FullFile = basePath + "\\" + Constants.AppName + "_" + version + Constants.AppExtension;

            DownloadFile(syvodexVersion.link, FullFile);
            // Appends to whatever text the label already holds.
            lbVersion.Content += version;
        }
        //Download installer to the updates folder
        public void DownloadFile(string urlAddress, string location)
        {
            using (webClient = new WebClient())
            {
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                Uri URL = new Uri(urlAddress);
                sw.Start();
                try
                {
                    // Returns at once; the outcome arrives through Completed, and only errors
                    // thrown while starting the download reach this catch.
                    webClient.DownloadFileAsync(URL, location);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                }
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Average speed since the start: for example, 2,097,152 bytes after 4 seconds gives
            // 2048 / 4 = 512.00 kb/s.
            labelSpeed.Content = string.Format("{0} kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00"));
            progressBar.Value = e.ProgressPercentage;
            labelPerc.Content = e.ProgressPercentage.ToString() + "%";
            // Bytes are divided by 1024 twice, so 5,242,880 bytes shows as 5.00.
            labelDownloaded.Content = string.Format("{0} MB's / {1} MB's", (e.BytesReceived / 1024d / 1024d).ToString("0.00"), (e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00"));

        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.ToString());
            }
            else if (e.Cancelled)
            {
                sw.Reset();
                MessageBox.Show("Download has been canceled.");
            }
            else
            {
                // The progress labels are hidden and the completion message and install button are
                // revealed only on a successful download.
                sw.Reset();
                labelSpeed.Visibility = Visibility.Hidden;
                labelPerc.Visibility = Visibility.Hidden;
                labelDownloaded.Visibility = Visibility.Hidden;
                lbDownComplete.Visibility = Visibility.Visible;
                lbDownClick.Visibility = Visibility.Visible;
                btnInstallDownload.Visibility = Visibility.Visible;
                btnInstallDownload.Content = "Instalar ahora";


            }
        }


        private void btnInstallDownload_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(this.FullFile);
            // The process is killed right after the installer starts, so nothing else in this app
            // runs after the call.
            Process.GetCurrentProcess().Kill();


        }

        private void btnUpdateClose_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Main))
                {
                    (window as Main).btnUpdate.IsEnabled = true;
                }
            }
            Close();
        }
    }
}
