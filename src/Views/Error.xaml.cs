using CaldaVel.Utils;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para Error.xaml
    /// </summary>
    public partial class Error : Window
    {
        public Error()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Without user info the app shuts down, and Kill ends the process at once.
            if (Tools.getUserInfo() == null)
            {
                Application.Current.Shutdown();
                Process.GetCurrentProcess().Kill();
                return;
            }

            // The main window may still be open behind this one.
            if (Application.Current.Windows.OfType<Main>().Any())
            {
                return;
            }
            Main main = new Main();
            main.Show();

        }
    }
}
