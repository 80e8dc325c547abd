/*
 * A form control for sending a question of type Constants.TipoNoConexion. The constructor fills
 * the pharmacy labels and contact boxes, first from the logged user and then from the pharmacy
 * record. It disables sending when there is no connection or no pharmacy number. On a valid click
 * both records are built from the controls, and a background worker saves the production record
 * and then a local copy flagged with the outcome. The completion handler shows the result and
 * turns the button into a close button. farmaciaLogged, set in the constructor, supplies the ADSL
 * values of both records.
 */
using CaldaVel.Resources;
using CaldaVel.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CaldaVel.Views.Conexion
{
    /// <summary>
    /// Interaction logic for Question.xaml
    /// </summary>
    public partial class Question : UserControl
    {
        /// <summary>
        /// Read from Tools.GetLoggedUser; its fields fill the form in the first connected block.
        /// </summary>
        private Models.local.L_USUARIOS userLogged { get; set; }
        /// <summary>
        /// Set only when connected with a pharmacy number. setConsultasLocal and setConsultasProd
        /// copy its ADSL values when Tools.OKConnection is true.
        /// </summary>
        private Models.prod.CONTACTOS_NAVISION farmaciaLogged { get; set; }
        /// <summary>
        /// Total height from Tools.getTotalHeight minus Constants.semiOpenHeight.
        /// </summary>
        public double myHeight { get; set; }
        public Question()
        {
            InitializeComponent();

            myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;

            lbError.Visibility = Visibility.Collapsed;

            this.userLogged = Tools.GetLoggedUser();

            string numFarmacia = "Sin Conexión";
            Models.prod.CONTACTOS_NAVISION contactoNav;
            // This first block fills the form from the user record and hides the ADSL labels whose
            // pharmacy fields are empty.
            if (Tools.OKConnection())
            {
                this.btnEnviar.IsEnabled = true;
                numFarmacia = Tools.getFarmacia();
                if (numFarmacia != "")
                {
                    contactoNav = Tools.thisFarmacia(Convert.ToInt32(numFarmacia));
                    // The warning shows only when the user has neither ADSL number.
                    if (userLogged.nAdminADSL == "" && userLogged.telefonoADSL == "")
                    {
                        warningNumbers.Visibility = Visibility.Visible;
                    }
                    if (contactoNav.numAdmADSL == "")
                    {
                        lbForm01.Visibility = Visibility.Collapsed;
                        lbNAdminADSL.Visibility = Visibility.Collapsed;
                    }
                    if (contactoNav.telefonoADSL == "")
                    {
                        lbForm02.Visibility = Visibility.Collapsed;
                        lbTelfADSL.Visibility = Visibility.Collapsed;
                    }
                    // When the second block finds a pharmacy, it replaces each of these values
                    // except tbMovil, which keeps the user's mobile number.
                    lbFarmacia.Content = userLogged.nombre;
                    lbTelfADSL.Content = userLogged.telefonoADSL;
                    lbNAdminADSL.Content = userLogged.nAdminADSL;
                    tbTelefono.Text = userLogged.telefono;
                    tbMovil.Text = userLogged.movil;
                    tbEmail.Text = userLogged.email;
                    if (contactoNav.numAdmADSL == "")
                    {
                        // The second block later overwrites this label with the pharmacy record's
                        // own ADSL value.
                        lbNAdminADSL.Content = TextMessages.NOavailable;
                    }
                    if (contactoNav.telefonoADSL == "")
                    {
                        lbTelfADSL.Content = TextMessages.NOavailable;
                    }
                }
            }
            else
            {
                this.btnEnviar.IsEnabled = false;
                this.btnEnviar.Content = "Sin conexion";
            }

            // Checks the connection and reads the pharmacy number again. Only this block sets
            // farmaciaLogged and lbNumFarmacia.
            if (Tools.OKConnection())
            {
                numFarmacia = Tools.getFarmacia();
                if (numFarmacia != "")
                {
                    farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(numFarmacia));
                    lbFarmacia.Content = farmaciaLogged.nombre;
                    tbTelefono.Text = farmaciaLogged.telefono;
                    tbEmail.Text = farmaciaLogged.email;
                    lbTelfADSL.Content = farmaciaLogged.telefonoADSL;
                    lbNAdminADSL.Content = farmaciaLogged.numAdmADSL;
                }
                this.lbNumFarmacia.Content = numFarmacia;
                // An empty number disables sending and fills both labels with the no-pharmacy
                // text.
                if (numFarmacia == "")
                {
                    this.btnEnviar.IsEnabled = false;
                    this.btnEnviar.Content = "Sin farmacia";
                    this.lbNumFarmacia.Content = "Sin farmacia disponible";
                    this.lbFarmacia.Content = "Sin farmacia disponible";
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            // After a run the button reads "Cerrar" and closes the view, so this guard stops a
            // second send.
            if (!btnEnviar.Content.Equals("Cerrar"))
            {
                // Not in a using block: the worker still uses it after this method returns, so the
                // completion handler disposes it.
                Models.local.COFALOCALEntities dbl = new Models.local.COFALOCALEntities();
                // Both records are built here on the UI thread because they read controls, which
                // the worker thread cannot touch. This happens before validation, so an invalid
                // form still calls Tools.maxCONSULTAS_DUDAS.
                Models.prod.CONSULTAS_DUDAS consultaProd = setConsultasProd(Constants.TipoNoConexion);
                Models.local.L_CONSULTAS_DUDAS consultaLocal = setConsultasLocal(Constants.TipoNoConexion);
                // enviado and error are captured by the worker and completion delegates. The
                // worker writes them and the completion handler shows error.
                bool enviado = true;

                string error = "";

                string validacion = formValidator();
                if (String.IsNullOrEmpty(validacion))
                {
                    lbError.Content = "";
                    loadingImg.Visibility = Visibility.Visible;
                    // No second click while the question is being saved.
                    btnEnviar.IsEnabled = false;
                    BackgroundWorker BW = new BackgroundWorker();
                    BW.DoWork += new DoWorkEventHandler(
                           delegate (object o, DoWorkEventArgs args)
                           {
                               try
                               {
                                   #region insertar consulta en produccion
                                   // A failed production save is caught here, so the local copy is
                                   // still saved, flagged as not sent.
                                   try
                                   {
                                       using (Models.prod.syvodex_web_prodEntities dbp = new Models.prod.syvodex_web_prodEntities())
                                       {
                                           dbp.CONSULTAS_DUDAS.Add(consultaProd);
                                           dbp.SaveChanges();
                                       }
                                   }
                                   catch (Exception ex)
                                   {
                                       enviado = false;
                                       error = TextError.ConnectionFAIL + Environment.NewLine + TextError.QueryConnection;
                                       Logger.Log(ex);
                                   }
                                   if (enviado)
                                   {
                                       consultaProd.isSended = enviado;
                                       // The local record takes the production record's idConsulta
                                       // as it stands after the first SaveChanges, replacing the
                                       // value from Tools.maxCONSULTAS_DUDAS.
                                       consultaLocal.idConsulta = consultaProd.idConsulta;
                                       consultaProd.emailEnviado = false;
                                       // The second context attaches the row as modified, so the
                                       // flag and email changes above are written.
                                       using (Models.prod.syvodex_web_prodEntities dbp = new Models.prod.syvodex_web_prodEntities())
                                       {
                                           dbp.Entry(consultaProd).State = System.Data.Entity.EntityState.Modified;
                                           dbp.SaveChanges();
                                       }
                                   }
                                   // The local record is saved whether or not the production save
                                   // worked.
                                   consultaLocal.isSended = enviado;
                                   dbl.L_CONSULTAS_DUDAS.Add(consultaLocal);
                                   dbl.SaveChanges();
                                   #endregion
                               }
                               catch (Exception ex)
                               {
                                   // Reached when the update or the local save throws. The generic
                                   // message replaces any connection message.
                                   error = String.Format(TextError.InesperatedError, Environment.NewLine);
                                   Logger.Log(ex);
                               }
                           });
                    // Runs on the UI thread, so controls can be changed here. The success icon and
                    // generated label appear only when error holds no message.
                    BW.RunWorkerCompleted +=
                        new RunWorkerCompletedEventHandler(
                        delegate (object o, RunWorkerCompletedEventArgs args)
                        {
                            loadingImg.Visibility = Visibility.Collapsed;
                            lbError.Content = error;
                            atError.Text = error;
                            lbError.Visibility = Visibility.Visible;
                            // The worker has finished with dbl, so it is released here.
                            dbl.Dispose();
                            // Adds a second handler to the same button, which now reads "Cerrar":
                            // a later click closes the view.
                            this.btnEnviar.Content = "Cerrar";
                            this.btnEnviar.IsEnabled = true;
                            this.btnEnviar.Click += btnEnviar_ClickClose;
                            if (String.IsNullOrEmpty(error))
                            {
                                this.lblGenerated.Visibility = Visibility.Visible;
                                this.iconOK.Visibility = Visibility.Visible;
                            }
                        });
                    BW.RunWorkerAsync();
                }
                else
                {
                    // On a validation failure no worker starts, the button stays enabled and the
                    // records built above are dropped.
                    lbError.Content = validacion;
                    lbError.Visibility = Visibility.Visible;
                    error = validacion;
                }
            }
        }
        /// <summary>
        /// Asks the hosting Main window to close the view, then empties the ContentControl that
        /// holds this control. The casts throw if the window or the parent is of another type.
        /// </summary>
        private void btnEnviar_ClickClose(object sender, RoutedEventArgs e)
        {
            Main parentWindow = ((Main)Window.GetWindow(this));
            parentWindow.closeView();

            ContentControl parentControl = (ContentControl)this.Parent;
            parentControl.Content = null;
        }
        private void disabledAllInputs()
        {
            tbTelefono.IsEnabled = false;
            tbMovil.IsEnabled = false;
            tbEmail.IsEnabled = false;
            tbNombre.IsEnabled = false;
            tbConsulta.IsEnabled = false;
        }
        /// <summary>
        /// Returns an empty string when the form is valid. It needs at least one of mobile, phone
        /// or email, plus a name and a question. Each failed check marks its boxes red and appends
        /// ", " and its text; each passing check clears the red. With TextMessages.Nombre as N and
        /// TextMessages.Consulta as C, a missing name and question give ", N, C". That is trimmed
        /// to "N, C" and prefixed with DatosNecesarios and a line break.
        /// </summary>
        private string formValidator()
        {
            string error = "";
            if (String.IsNullOrEmpty(tbMovil.Text) && String.IsNullOrEmpty(tbTelefono.Text) && String.IsNullOrEmpty(tbEmail.Text))
            {
                Tools.makeTBoxRed(tbMovil);
                Tools.makeTBoxRed(tbTelefono);
                Tools.makeTBoxRed(tbEmail);
                this.lbErrorContact.Visibility = Visibility.Visible;

                error += ", " + TextMessages.FomaContacto;
            }
            else
            {
                Tools.deleteTBoxRed(tbMovil);
                Tools.deleteTBoxRed(tbTelefono);
                Tools.deleteTBoxRed(tbEmail);
                this.lbErrorContact.Visibility = Visibility.Collapsed;
            }
            if (String.IsNullOrEmpty(tbNombre.Text))
            {
                Tools.makeTBoxRed(tbNombre);
                error += ", " + TextMessages.Nombre;
            }
            else
            {
                Tools.deleteTBoxRed(tbNombre);
            }
           
            if (String.IsNullOrEmpty(tbConsulta.Text))
            {
                Tools.makeTBoxRed(tbConsulta);
                error += ", " + TextMessages.Consulta;
            }
            else
            {
                Tools.deleteTBoxRed(tbConsulta);
            }

            if (!String.IsNullOrEmpty(error))
            {
                // Drops the separator in front of the first item.
                error = error.Substring(2, error.Length - 2);
                error = TextMessages.DatosNecesarios + Environment.NewLine + error;
            }

            return error;
        }
        /// <summary>
        /// Copies labels and boxes into a local record. When connected, the ADSL values read from
        /// the labels are replaced by farmaciaLogged's.
        /// </summary>
        private Models.local.L_CONSULTAS_DUDAS setConsultasLocal(int tipo)
        {
            Models.local.L_CONSULTAS_DUDAS result = new Models.local.L_CONSULTAS_DUDAS();
            // Provisional id from Tools.maxCONSULTAS_DUDAS; the worker replaces it when the
            // production save succeeds.
            result.idConsulta = Tools.maxCONSULTAS_DUDAS();
            result.nombreFarmacia = Tools.getLabel(lbFarmacia);
            result.numFarmacia = Tools.getLabel(lbNumFarmacia);
            result.telefonoADSL = Tools.getLabel(lbTelfADSL);
            result.nAdminADSL = Tools.getLabel(lbNAdminADSL);
            result.telefono = tbTelefono.Text;
            result.movil = tbMovil.Text;
            result.email = tbEmail.Text;
            result.nombre = tbNombre.Text;
            result.consulta = tbConsulta.Text;
            result.fecha = DateTime.Now;
            result.tipoConsulta = tipo;
            if (Tools.OKConnection())
            {
                result.telefonoADSL = farmaciaLogged.telefonoADSL;
                result.nAdminADSL = farmaciaLogged.numAdmADSL;
            }
            return result;
        }
        /// <summary>
        /// Same mapping under the production column names, without an id. The worker sets isSended
        /// and emailEnviado after the insert.
        /// </summary>
        private Models.prod.CONSULTAS_DUDAS setConsultasProd(int tipo)
        {
            Models.prod.CONSULTAS_DUDAS result = new Models.prod.CONSULTAS_DUDAS();
            result.nombreFarmacia = Tools.getLabel(lbFarmacia);
            result.numFarmacia = Tools.getLabel(lbNumFarmacia);
            result.tfnoADSL = Tools.getLabel(lbTelfADSL);
            result.numAdminADSL = Tools.getLabel(lbNAdminADSL);
            result.telefono = tbTelefono.Text;
            result.movil = tbMovil.Text;
            result.email = tbEmail.Text;
            result.nombre = tbNombre.Text;
            result.consulta = tbConsulta.Text;
            result.fecha = DateTime.Now;
            result.tipoDeConsulta = tipo;

            if (Tools.OKConnection())
            {
                result.tfnoADSL = farmaciaLogged.telefonoADSL;
                result.numAdminADSL = farmaciaLogged.numAdmADSL;
            }
            return result;
        }
    }
}
