/*
 * Main window hosting six sections, each opened by a button that loads a content view and a
 * submenu and highlights itself. On construction it reads the logged user and, when a connection
 * is available, reports the app version, checks for an update and may raise product-change
 * notifications. Window height switches between a collapsed value and a fully open value through
 * ToggleSize, which changeScreen and the toggle buttons call. The update check stores the version
 * it finds for the update button, and logout or exit replace this window with Login. The local
 * database context lives until the window closes.
 */
using CaldaVel.BL;
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Resources;
using CaldaVel.Utils;
using CaldaVel.Views.Conexion;
using CaldaVel.Views.Dispensacion;
using CaldaVel.Views.Dudas;
using CaldaVel.Views.Nomenclator;
using CaldaVel.Views.Peticiones;
using CaldaVel.Views.TestCovid;
using System;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Local database context used to save the user's logged state on exit; it is disposed in
        /// OnClosed.
        /// </summary>
        private COFALOCALEntities dbl = new COFALOCALEntities();

        public double myHeight { get; set; }

        /// <summary>
        /// Height used when a section is open; closeHeight is the collapsed height.
        /// </summary>
        private double totalOpenHeight = Tools.getTotalHeight();
        private double closeHeight = Constants.closeHeight;
        private Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        private Brush inactiveColor = Brushes.White;

        public bool showBtnUpdate; //Botón actualizar - mostrar o no

        L_USUARIOS userLogged; //Usuario identificado en la app

        /// <summary>
        /// Remembered open height; it starts at closeHeight and becomes totalOpenHeight once a
        /// section opens or the window maximizes.
        /// </summary>
        private double openHeight;

        protected override void OnClosed(EventArgs e)
        {
            dbl.Dispose();
            base.OnClosed(e);
        }

        public Main()
        {
            InitializeComponent();

            userLogged = Tools.GetLoggedUser();

            // When the connection check fails, the version report, update check and notifications
            // are skipped, but the title and user label are still set.
            if (Tools.OKConnection())
            {
                if (userLogged != null)
                {
                    Tools.sendMyVersion(Convert.ToInt32(userLogged.idContactoNavision));
                }
                // Can open PleaseUpdate modally, so construction pauses here until that dialog
                // closes.
                UiUpdate();

                //Notificaciones toast de los cambios de productos posteriores a la fecha de corte
                DateTime fechaCorteToast = NomenclatorBL.Fecha_corte_Toast();
                HISTORIAL_CAMBIOS_PRODUCTOS ultimoCambio = NomenclatorBL.GetUltimoCambio();
                // Notifications are requested only when a last change exists, has a date, and that
                // date is later than the cutoff. For example, a cutoff at 12:00 with a change at
                // 13:00 triggers them, while a change at 11:00 does not.
                if (ultimoCambio != null)
                {
                    if (ultimoCambio.fecha != null)
                    {
                        if (fechaCorteToast < ultimoCambio.fecha)
                        {
                            NomenclatorBL.GetToastNotifications(fechaCorteToast);
                        }
                    }
                }
            }

            this.Title = Software.NameProduct + " v" + Software.Version;

            btToggleUp.Visibility = Visibility.Visible;
            openHeight = closeHeight;

            if (userLogged == null)
            {
                atUsuarioLog.Text = string.Empty;
            }
            else
            {
                // Appends the name to the label's existing text.
                atUsuarioLog.Text += userLogged.nombre; //Nombre de usuario/farmacéutico conectado
            }





        }

        #region Funciones de navegación
        private void thisButtonActive(Button boton)
        {
            boton.Background = activeColor;
        }
        private void thisButtonInactive(Button boton)
        {
            boton.Background = inactiveColor;
        }

        public void closeView()
        {
            // Collapses the window if it is fully open and otherwise opens it, then clears every
            // section highlight.
            this.Height = this.ToggleSize(true);

            thisButtonInactive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonInactive(btTestCovid);
        }

        public void totalWindow()
        {
            // Sets both the current height and the remembered open height to the full value
            // without going through ToggleSize.
            this.Height = totalOpenHeight;
            openHeight = totalOpenHeight;
        }
        #endregion

        #region Navegadores principales (6 placas)
        private void btDudas_Click(object sender, RoutedEventArgs e)
        {
            //Obtenemos la versión de las preguntas frecuentes 
            //Si han cambiado respecto a la que tenemos actualmente, las actualizamos
            //Si no han sido actualizadas anteriormente obtenemos los datos antes de mostrar la ventana
            if (Tools.UpdatePreguntasFrecuentes(Tools.obtainPreguntasFrecuentesFromMysql(Constants.CategoriaGeneralidades)))
            {
                // Runs only when UpdatePreguntasFrecuentes reports true for the questions fetched
                // for the general category; the section opens either way.
                Tools.InsertLastUpdate();
            }

            // Every section handler follows the same pattern: load the view and its submenu, then
            // mark its own button active and the other five inactive.
            changeScreen(new FrequentlyAsked(), new Dudas.Index());
            thisButtonActive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonInactive(btTestCovid);
        }

        private void btConexion_Click(object sender, RoutedEventArgs e)
        {
            changeScreen(new Conexion.Question(), new Conexion.Index());
            thisButtonInactive(btDudas);
            thisButtonActive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonInactive(btTestCovid);

        }

        private void btDispensacion_Click(object sender, RoutedEventArgs e)
        {
            changeScreen(new Dispensacion.Question(), new Dispensacion.Index());
            thisButtonInactive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonActive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonInactive(btTestCovid);
        }

        private void btPeticiones_Click(object sender, RoutedEventArgs e)
        {
            changeScreen(new Peticiones.Question(), new Peticiones.Index());
            thisButtonInactive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonActive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonInactive(btTestCovid);
        }

        private void btNomenclator_Click(object sender, RoutedEventArgs e)
        {
            changeScreen(new Observation(), new Nomenclator.Index());
            thisButtonInactive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonActive(btNomenclator);
            thisButtonInactive(btTestCovid);
        }

        private void btTestCovid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the update check opens the Error window, and the section is
                // still shown afterwards.
                UiUpdate();
            }
            catch (Exception)
            {
                Error error = new Error();
                error.Show();
            }

            changeScreen(new TestCovid.New(), new TestCovid.Index());
            thisButtonInactive(btDudas);
            thisButtonInactive(btConexion);
            thisButtonInactive(btDispensacion);
            thisButtonInactive(btPeticiones);
            thisButtonInactive(btNomenclator);
            thisButtonActive(btTestCovid);
        }
        #endregion

        #region Dimensiones de la pantalla
        private void btToggleDown_Click(object sender, RoutedEventArgs e)
        {
            // With true, ToggleSize collapses the window when it is at full height and opens it
            // otherwise, so this button toggles between the two.
            this.Height = this.ToggleSize(true);
        }

        private void btToggleUp_Click(object sender, RoutedEventArgs e)
        {
            this.Height = this.ToggleSize(true);
        }
        #endregion

        private void btExit_Click(object sender, RoutedEventArgs e)
        {
            if (userLogged != null)
            {
                // The user's logged flag is cleared and saved through the local context before
                // Login replaces this window.
                userLogged.isLoggued = false;
                dbl.Entry(userLogged).State = EntityState.Modified;
                dbl.SaveChanges();
            }

            Login login = new Login();
            login.Show();
            this.Close();
        }

        //Cambio de submenu y vista correspondiente
        public void changeScreen(object screen, object menu = null)
        {
            // A null menu keeps the current submenu and replaces only the section view.
            if (menu != null)
            {
                submenuView.Content = menu;
            }

            sectionView.Content = screen;

            openHeight = totalOpenHeight;
            // With false, ToggleSize always takes the maximize branch, so changing screens always
            // leaves the window at full height.
            this.Height = this.ToggleSize(false);
        }

        #region Dimensiones de la pantalla(2)

        private double maximizeW()
        {
            btToggleUp.Visibility = Visibility.Visible;
            openHeight = totalOpenHeight;
            return openHeight;
        }

        private double minimizeW()
        {
            btToggleUp.Visibility = Visibility.Visible;
            return closeHeight;            
        }

        /// <summary>
        /// Returns the height to apply rather than applying it, and callers assign the result to
        /// Height. At exactly totalOpenHeight with true it returns closeHeight; at any other
        /// height, or with false, it returns totalOpenHeight. The check is an exact double
        /// comparison.
        /// </summary>
        public double ToggleSize(bool activoYA)
        {

            double returnResult = 0;

            if (this.Height == totalOpenHeight && activoYA)
            {
                returnResult = minimizeW();

            }
            else
            {
                returnResult = maximizeW();
            }

            return returnResult;
        }
        #endregion

        private bool verActivo(Button boton)
        {
            bool returnResult = false;
            // Compares by reference with the same activeColor brush instance that thisButtonActive
            // assigns.
            if (boton.Background == activeColor)
            {
                returnResult = true;
            }
            return returnResult;
        }

        //Botón de actualizar aplicación
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Uses the version UiUpdate last stored; before one is found, the field holds a newly
            // constructed C_COFAWIN.
            Download download = new Download(newSyvodexVersion);
            download.Show();

        }

        private void MyNotifyIcon_TrayContextMenuOpen(object sender, RoutedEventArgs e)
        {
            return;
        }

        private void MyNotifyIcon_PreviewTrayContextMenuOpen(object sender, RoutedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Cambiar de usuario
        /// </summary>
        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            doLogout();
        }

        private delegate void NoArgDelegate();

        /// <summary>
        /// Latest version found by UiUpdate, read by the update button.
        /// </summary>
        private C_COFAWIN newSyvodexVersion = new C_COFAWIN();
        public bool doLogout()
        {
            //Cambiamos el estado del usuario a false
            Tools.Logout();
            // Dispatcher.Invoke runs this on the window's UI thread. Login is made
            // Application.MainWindow before this window closes, so the closing window is no longer
            // the main one.
            Dispatcher.Invoke(new NoArgDelegate(() =>
            {
                Login login = new Login();
                login.Show();
                Application.Current.MainWindow = login;
                this.Close();
            }));
            return true;
        }

        //Si hacemos doble click en el usuario mostramos el botón de cerrar sesión
        private void lbUsuarioLog_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the user label toggles the logout button between visible and hidden.
            if (btnLogout.Visibility == Visibility.Visible)
            {
                btnLogout.Visibility = Visibility.Hidden;
            }
            else
            {
                btnLogout.Visibility = Visibility.Visible;
            }
        }

        private void UiUpdate()
        {
            C_COFAWIN newVersion = Updater.NewVersionForMe(Updater.IsTester());
            if (newVersion != null)
            {
                // The found version is kept for btnUpdate_Click, and the button text shows it with
                // commas turned into dots.
                newSyvodexVersion = newVersion;
                btnUpdate.Content = TextMessages.Update + newVersion.Version.ToString().Replace(",", ".");
                btnUpdate.Visibility = Visibility.Visible;

                PleaseUpdate pleaseUpdate = new PleaseUpdate(newVersion);
                // ShowDialog blocks until PleaseUpdate closes; that window's close button shuts
                // down the application.
                pleaseUpdate.ShowDialog();
            }
            else
            {
                // With no new version, the update button is hidden.
                btnUpdate.Visibility = Visibility.Hidden;
            }
        }
    }
}
