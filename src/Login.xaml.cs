/*
 * Signs a user in on a background worker. The typed id and encrypted password are checked against
 * the remote CONTACTOS_NAVISION table, and when that query throws, against the local L_USUARIOS
 * table instead. A successful remote sign-in creates or reactivates the matching local user and
 * opens Views.Main. The exitOnClose flag ties both paths to Window_Closing: it starts true, so
 * closing the window ends the process, and each path that opens the main view clears it first.
 */
using CaldaVel.Models.local;
using CaldaVel.Utils;
using FontAwesome.WPF;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CaldaVel
{
    public partial class Login : Window
    {
        private bool exitOnClose;
        public Login()
        {
            InitializeComponent();
            this.wLogin.Title = CaldaVel.Resources.Software.NameProduct + " " + CaldaVel.Resources.Software.Version;
            string txt = "Bienvenido/a a " + CaldaVel.Resources.Software.NameProduct;
            lbTitle.Content = txt.ToUpper();

            lbError.Visibility = Visibility.Hidden;
            exitOnClose = true;
        }

        private void btLogin_Click(object sender, RoutedEventArgs e)
        {
            loadingImg.Visibility = Visibility.Visible;
            lbError.Visibility = Visibility.Hidden;
            BackgroundWorker worker = new BackgroundWorker();
            // Both lambdas capture loginOK. DoWork sets it on a pool thread, and
            // RunWorkerCompleted, raised back on the UI thread, reads it to show or hide the error
            // label.
            bool loginOK = false;
            worker.DoWork += (s, a) =>
            {
                loginOK = this.doLogin();
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
                this.loadingImg.Visibility = Visibility.Hidden;
                if (loginOK)
                {
                    this.lbError.Visibility = Visibility.Hidden;
                }
                else
                {

                    this.lbError.Visibility = Visibility.Visible;
                }
            };
            worker.RunWorkerAsync();
        }

        private bool doLogin()
        {
            bool loginOK = false;
            using var syvodexEntityLocal = new COFALOCALEntities();
            bool noInternet = false;
            try
            {
                int userID = 0;
                string pass = "";
                // doLogin runs on the worker thread, so control values are read through the
                // dispatcher. The password is encrypted before it is compared with the stored pass
                // column.
                this.Dispatcher.Invoke(
                    () =>
                    {
                        userID = Parse.parseInt(tbUser.Text);
                        pass = Tools.Encrypt(passwordBox.Password);
                    }
               );
                Models.prod.CONTACTOS_NAVISION loginUsr = null;
                try
                {
                    using (Models.prod.syvodex_web_prodEntities syvodex = new Models.prod.syvodex_web_prodEntities())
                    {
                        // A match needs the encrypted password, the numeric id and the subtipo
                        // Colegiado.
                        loginUsr = syvodex.CONTACTOS_NAVISION.Where(x => x.pass == pass && x.idContactoNavision == userID && x.subtipo.Equals("Colegiado")).FirstOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception here leaves loginUsr null and sets noInternet.
                    // ConnectionOffLine reads controls, so it runs on the UI thread.
                    this.Dispatcher.Invoke(() => ConnectionOffLine());
                    noInternet= true;
                    Logger.Log(ex, "MySql");
                }




                if (loginUsr == null)
                {
                    this.Dispatcher.Invoke(
                    () =>
                    {

                        this.loadingImg.Visibility = Visibility.Hidden;
                        this.lbError.Visibility = Visibility.Visible;
                        if (noInternet)
                        {
                            this.lbError.Content = CaldaVel.Resources.TextError.NoInternet;
                        }
                        else
                        {
                            this.lbError.Content = CaldaVel.Resources.TextError.DatosIncorrectos;
                        }
                        
                    }
                    );

                }
                else
                {
                    loginOK = true;
                    // The local row is matched on the same password and id. A missing row is built
                    // from the remote contact and saved already marked as logged in, and an
                    // existing one is reactivated.
                    L_USUARIOS localUser = syvodexEntityLocal.L_USUARIOS.Where(x => x.pass == pass && x.idContactoNavision == userID).FirstOrDefault();
                    if (localUser == null)
                    {
                        this.Dispatcher.Invoke(
                                        () =>
                                        {
                                            localUser = Tools.parseUsuario(loginUsr);
                                            localUser.isLoggued = true;
                                            syvodexEntityLocal.L_USUARIOS.Add(localUser);
                                            syvodexEntityLocal.SaveChanges();
                                        }
                                    );
                    }
                    else
                    {
                        this.Dispatcher.Invoke(
                                        () =>
                                        {
                                            Tools.ActivateUser(localUser, syvodexEntityLocal);
                                        }
                                    );
                    }

                    Tools.UpdateDate(loginUsr.idContactoNavision);

                    // This is cleared before Close so that Window_Closing does not end the process
                    // while the main view opens.
                    exitOnClose = false;
                    this.Dispatcher.Invoke(
                        () =>
                        {
                            Views.Main mainwindow = new Views.Main();
                            mainwindow.Show();
                            // Assigning MainWindow lets App's tray handlers see the view as open.
                            Application.Current.MainWindow = mainwindow;
                            this.Close();

                        }
                    );


                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a local database error, shows a generic message, and
                // loginOK keeps whatever value it had reached.
                this.Dispatcher.Invoke(
                    () =>
                    {
                        lbError.Content = "Error Inesperado";
                        lbError.Visibility = Visibility.Visible;
                    }
                );
                Logger.Log(ex, "SqLite");
            }
            return loginOK;
        }


        /// <summary>
        /// Offline fallback: the typed text is compared with the local pin column, not the numeric
        /// id, along with the encrypted password. With no match it does nothing, and a match
        /// reactivates the user and opens the main view.
        /// </summary>
        private void ConnectionOffLine()
        {
            var syvodexEntityLocal = new COFALOCALEntities();
            string pass = Tools.Encrypt(passwordBox.Password);
            L_USUARIOS user = syvodexEntityLocal.L_USUARIOS.Where(x => x.pass == pass && x.pin == tbUser.Text).FirstOrDefault();
            if (user != null)
            {
                exitOnClose = false;
                Tools.ActivateUser(user, syvodexEntityLocal);
                Views.Main mainwindow = new Views.Main();
                mainwindow.Show();
                Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            base.OnClosed(e);
            // Closing the login without signing in ends the process.
            if (exitOnClose)
            {
               System.Windows.Application.Current.Shutdown();
              System.Diagnostics.Process.GetCurrentProcess().Kill();
                
            }
            
        }

        /// <summary>
        /// Any text change hides an earlier error.
        /// </summary>
        private void clearError(object sender, TextChangedEventArgs e)
        {
            lbError.Content = "";
            lbError.Visibility = Visibility.Hidden;
        }
    }


}
