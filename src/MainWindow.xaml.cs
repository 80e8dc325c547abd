/*
 * Routes startup. It checks the local database and directory, then sends the user to Login,
 * straight to Views.Main, to Views.Error or to Views.NoInternet, closing or hiding itself each
 * time. NotifyIconViewModel offers tray commands that follow App's rule and treat a null
 * Application.Current.MainWindow as the view being hidden.
 */
using CaldaVel.Models.local;
using CaldaVel.Resources;
using CaldaVel.Utils;
using FontAwesome.WPF;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;


namespace CaldaVel
{
    /// <summary>
    /// Lógica de interacción para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        
        COFALOCALEntities dbl = new COFALOCALEntities();

        public MainWindow()
        {
            try
            {
                InitializeComponent();
            } catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            
           
            // If OKConnection is false, the Error view is shown. Any exception in these steps,
            // including one from the remote query, shows NoInternet instead.
            try
            {
                Tools.DatabaseInstalled();
                Tools.SetDirectory();
                if (Tools.OKConnection())
                {
                    using var syvodexEntityLocal = new COFALOCALEntities();
                    // A local row flagged isLoggued means an earlier sign-in is remembered, so the
                    // login screen is skipped and the remote contact with that id is fetched to
                    // reactivate the user.
                    var usuario = syvodexEntityLocal.L_USUARIOS.Where(x => x.isLoggued == true).FirstOrDefault();
                    if (usuario == null)
                    {
                        Login window = new Login();
                        window.Show();
                        Close();
                    }
                    else
                    {
                        Models.prod.CONTACTOS_NAVISION user;
                        using (Models.prod.syvodex_web_prodEntities syvodex = new Models.prod.syvodex_web_prodEntities())
                        {
                            user = syvodex.CONTACTOS_NAVISION.Where(x => x.idContactoNavision == usuario.idContactoNavision).FirstOrDefault();
                        }
                        Tools.ActivateUser(Tools.parseUsuario(user));
                        Views.Main window = new Views.Main();
                        window.Show();
                        // MainWindow is set before Close so that the tray sees the view as open.
                        Application.Current.MainWindow = window;
                        Close();
                    }
                }
                else
                {
                    Hide();
                    Views.Error error = new Views.Error();
                    error.Show();
                }
            }
            catch (Exception e)
            {
                try
                {
                    this.Hide();
                    Views.NoInternet noInternet = new Views.NoInternet();
                    noInternet.Show();
                    Logger.Log(e);
                }
                catch { }
            }
        }

        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {
         
        }
    }

    public class NotifyIconViewModel
    {
        /// <summary>
        /// Each read returns a new command. Show is enabled only while no main view is assigned,
        /// and it creates a fresh Views.Main.
        /// </summary>
        public System.Windows.Input.ICommand ShowWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => System.Windows.Application.Current.MainWindow == null,
                    CommandAction = () =>
                    {
                       Application.Current.MainWindow = new Views.Main();
                        Application.Current.MainWindow.Show();
                    }
                };
            }
        }

        /// <summary>
        /// Hide is enabled only while a main view is assigned.
        /// </summary>
        public System.Windows.Input.ICommand HideWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = () => System.Windows.Application.Current.MainWindow.Close(),
                    CanExecuteFunc = () => System.Windows.Application.Current.MainWindow != null
                };
            }
        }

        public System.Windows.Input.ICommand ExitApplicationCommand
        {
            get
            {
                // Exit kills the process at once and skips normal shutdown events.
                return new DelegateCommand { CommandAction = () => {
                    Process.GetCurrentProcess().Kill();
                } };
            }
        }
    }
}
