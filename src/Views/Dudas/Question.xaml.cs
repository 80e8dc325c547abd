/*
 * Collects a pharmacy query or incident and stores it first in the production database and then in
 * the local one. The constructor prefills contact fields from the logged user and, with a
 * connection and a known pharmacy number, overrides them with that pharmacy's data; otherwise it
 * disables sending. On send, the form is validated, both records are built on the UI thread, and a
 * BackgroundWorker saves them while the shared error text and production flag record the outcome.
 * On completion the result is shown and the button turns into a close button, so a form is sent at
 * most once.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Resources;
using CaldaVel.Utils;
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CaldaVel.Views.Dudas
{
    public partial class Question : UserControl
    {
        L_USUARIOS userLogged;
        /// <summary>
        /// Assigned only when a connection exists and a pharmacy number is found; otherwise it
        /// stays null.
        /// </summary>
        CONTACTOS_NAVISION farmaciaLogged;
        public double myHeight { get; set; }

        public Question()
        {
            InitializeComponent();
            myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            this.ScrollV.Height = myHeight - Constants.DifScrollV;

            lbError.Visibility = Visibility.Hidden;
            // Kept as the displayed pharmacy number when there is no connection.
            string farmacia = "Sin Conexión";

            userLogged = Tools.GetLoggedUser();
            lbFarmacia.Content = userLogged.nombre;
            tbTelefono.Text = userLogged.telefono;
            tbMovil.Text = userLogged.movil;
            tbEmail.Text = userLogged.email;

            if (Tools.OKConnection())
            {
                this.btnEnviar.IsEnabled = true;
                farmacia = Tools.getFarmacia();
                if (farmacia != "")
                {
                    // The pharmacy number must be an integer string; Convert.ToInt32 throws on any
                    // other text.
                    farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(farmacia));
                    lbFarmacia.Content = farmaciaLogged.nombre;
                    tbTelefono.Text = farmaciaLogged.telefono;
                    tbEmail.Text = farmaciaLogged.email;
                }
            }
            else
            {
                this.btnEnviar.IsEnabled = false;
                this.btnEnviar.Content = "Sin Conexión";
            }

            this.lbNumFarmacia.Content = farmacia;

            // An empty pharmacy number disables sending even with a working connection, overriding
            // the enabled state set above.
            if (farmacia == "")
            {
                this.btnEnviar.IsEnabled = false;
                this.btnEnviar.Content = "Sin farmacia";
                this.lbNumFarmacia.Content = "Sin farmacia disponible";
                this.lbFarmacia.Content = "Sin farmacia disponible";
            }
        }

        /// <summary>
        /// Enviar el formulario. Primero se envia a producción y despues (se confirme lo que se confirme) se guarda en local.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            // Once the button reads "Cerrar" this handler does nothing, and the close handler
            // added on completion does the work.
            if(!btnEnviar.Content.Equals("Cerrar"))
            { 
                // Created on the UI thread and disposed in RunWorkerCompleted, after the worker
                // has finished with it.
                COFALOCALEntities db1 = new COFALOCALEntities();
                // Both records read the text boxes here, on the UI thread, because the worker
                // thread cannot touch the controls.
                CONSULTAS_DUDAS consultaProd = setConsultasProd(Constants.TipoDudaIncidencia);
                L_CONSULTAS_DUDAS consultaLocal = setConsultasLocal(Constants.TipoDudaIncidencia);

                // Starts as the success text; a catch overwrites it, and the completion handler
                // compares against it to decide whether to show the success icon.
                string error = TextError.ConsultaOK;

                string valid = this.formValidator();
                bool bIsProd = true;

                if (string.IsNullOrEmpty(valid))
                {
                    lbError.Content = "";
                    this.loadingImg.Visibility = Visibility.Visible;
                    // No second click while the query is being saved.
                    this.btnEnviar.IsEnabled = false;
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (s, f) =>
                    {
                        try
                        {
                            try
                            {
                                // The value of consultaProd.idConsulta after this save is used to
                                // find the row again and becomes the local id.
                                using (syvodex_web_prodEntities dbP = new syvodex_web_prodEntities())
                                {
                                    dbP.CONSULTAS_DUDAS.Add(consultaProd);
                                    dbP.SaveChanges();
                                }
                            }
                            catch(Exception e1)
                            {
                                // A production failure is logged and recorded in the flag and
                                // message, but the local save below still runs with isSended
                                // false.
                                bIsProd = false;
                                error = TextError.ConnectionFAIL + ", " + TextError.QueryConnection;
                                Logger.Log(e1, "");
                            }
                                                           
                            // If this second update throws, control jumps to the outer catch, so
                            // the local save is skipped and the unexpected-error text is shown.
                            if (bIsProd)
                            {
                                using (syvodex_web_prodEntities dbP = new syvodex_web_prodEntities())
                                {
                                    dbP.CONSULTAS_DUDAS.First(x => x.idConsulta == consultaProd.idConsulta).isSended = bIsProd;
                                    // The local id is replaced only on production success;
                                    // otherwise it keeps the value set in setConsultasLocal.
                                    consultaLocal.idConsulta = consultaProd.idConsulta;
                                    dbP.CONSULTAS_DUDAS.First(x => x.idConsulta == consultaProd.idConsulta).emailEnviado = false;
                                    dbP.SaveChanges();
                                }
                            }

                            // A local save failure is only logged and does not change the message
                            // shown.
                            try
                            {
                                consultaLocal.isSended = bIsProd;
                                db1.L_CONSULTAS_DUDAS.Add(consultaLocal);
                                db1.SaveChanges();
                            }
                            catch(Exception e1)
                            {
                                Logger.Log(e1, "");
                            }
                          
                        }
                        catch(Exception e2)
                        {
                            // The format argument ", " is inserted into the unexpected-error
                            // template.
                            error = string.Format(TextError.InesperatedError, ", ");
                            Logger.Log(e2, "");
                        }
                    };
                    // RunWorkerCompleted runs on the thread that started the worker, here the UI
                    // thread, so controls can be updated directly.
                    worker.RunWorkerCompleted += (s, f) =>
                    {
                        this.loadingImg.Visibility = Visibility.Hidden;
                        this.lbError.Content = "";
                        this.atError.Text = error;
                        this.lbError.Visibility = Visibility.Visible;
                        db1.Dispose();

                        // The button now reads "Cerrar" and closes the view, so the same form
                        // cannot be sent twice. The success icon shows only when the query was sent.
                        this.btnEnviar.Content = "Cerrar";
                        this.btnEnviar.IsEnabled = true;
                        // This adds a second handler rather than replacing the first; the original
                        // handler still fires but returns at once because of the "Cerrar" check.
                        this.btnEnviar.Click += new RoutedEventHandler(btnEnviar_ClickClose);
                        // String == compares by value, so the icon appears only when no catch
                        // replaced the success text.
                        if (error == TextError.ConsultaOK)
                        {
                            this.lblGenerated.Visibility = Visibility.Visible;
                            this.iconOK.Visibility = Visibility.Visible;
                        }
                    };
                    worker.RunWorkerAsync();
                }
                else
                {
                    // On validation failure nothing is saved and the button stays enabled so the
                    // user can correct the fields and resend.
                    this.lbError.Content = valid;
                    this.lbError.Visibility = Visibility.Visible;
                    error = valid;
                }
            }
        }

        private void btnEnviar_ClickClose(object sender, RoutedEventArgs e)
        {
            ((Main)Window.GetWindow(this)).closeView();
            ((ContentControl)this.Parent).Content = null;
        }

        private void disabledAllInputs()
        {
            this.tbTelefono.IsEnabled = false;
            this.tbMovil.IsEnabled = false;
            this.tbEmail.IsEnabled = false;
            this.tbNombre.IsEnabled = false;
            this.tbConsulta.IsEnabled = false;
        }

        /// <summary>
        /// Validar el formulario.
        /// </summary>
        /// <returns></returns>
        private string formValidator()
        {
            // Each failing check appends ", " plus a field name; for example a missing name and
            // query give ", Nombre, Consulta", which becomes "Nombre, Consulta" under the header
            // line.
            string errorStr = "";

            // At least one of mobile, phone or email is required; if all three are empty, all
            // three are marked red together.
            if (string.IsNullOrEmpty(tbMovil.Text) && string.IsNullOrEmpty(tbTelefono.Text) && string.IsNullOrEmpty(tbEmail.Text))
            {
                Tools.makeTBoxRed(tbMovil);
                Tools.makeTBoxRed(tbTelefono);
                Tools.makeTBoxRed(tbEmail);
                lbErrorContact.Visibility = Visibility.Visible;
                errorStr += ", " + TextMessages.FomaContacto;
            }
            else
            {
                Tools.deleteTBoxRed(tbMovil);
                Tools.deleteTBoxRed(tbTelefono);
                Tools.deleteTBoxRed(tbEmail);
                lbErrorContact.Visibility = Visibility.Hidden;
            }
          
            if (string.IsNullOrEmpty(tbNombre.Text))
            {
                Tools.makeTBoxRed(tbNombre);
                errorStr += ", " + TextMessages.Nombre;
            }
            else
                Tools.deleteTBoxRed(tbNombre);

            if (string.IsNullOrEmpty(tbConsulta.Text))
            {
                Tools.makeTBoxRed(tbConsulta);
                errorStr += ", " + TextMessages.Consulta;
            }
            else
                Tools.deleteTBoxRed(tbConsulta);
           
            if (!string.IsNullOrEmpty(errorStr))
            {
                // Substring drops the leading ", " added by the first failing check.
                errorStr = errorStr.Substring(2, errorStr.Length - 2);
                errorStr = TextMessages.DatosNecesarios + Environment.NewLine + errorStr;
            }

            // An empty string means the form is valid; the caller tests it with IsNullOrEmpty.
            return errorStr;
        }

        /// <summary>
        /// Crear consulta para la tabla CONSULTAS_DUDAS en Local
        /// </summary>
        /// <param name="tipo">1.- Dudas, 2.- Consulta</param>
        /// <returns></returns>
        private L_CONSULTAS_DUDAS setConsultasLocal(int tipo)
        {
            L_CONSULTAS_DUDAS consulta = new L_CONSULTAS_DUDAS();
            // The local id comes from Tools.maxCONSULTAS_DUDAS and is kept only if the production
            // insert fails.
            consulta.idConsulta = Tools.maxCONSULTAS_DUDAS();
            consulta.nombreFarmacia = Tools.getLabel(lbFarmacia);
            consulta.numFarmacia = Tools.getLabel(lbNumFarmacia);

            // ADSL fields default to the logged user's values and are overwritten by the
            // pharmacy's values when a connection exists.
            consulta.telefonoADSL = userLogged.telefonoADSL;
            consulta.nAdminADSL = userLogged.nAdminADSL;
            consulta.telefono = tbTelefono.Text;
            consulta.movil = tbMovil.Text;
            consulta.email = tbEmail.Text;
            consulta.nombre = tbNombre.Text;
            consulta.consulta = tbConsulta.Text;
            consulta.fecha = DateTime.Now;
            consulta.tipoConsulta = tipo;

            // The connection is checked again at build time; when it is true, farmaciaLogged must
            // have been set in the constructor or this dereference throws.
            if (Tools.OKConnection())
            {
                consulta.telefonoADSL = farmaciaLogged.telefonoADSL;
                consulta.nAdminADSL = farmaciaLogged.numAdmADSL;
            }

            return consulta;
        }

        /// <summary>
        /// Crear consulta para la tabla CONSULTAS_DUDAS en Producción
        /// </summary>
        /// <param name="tipo">1.- Dudas, 2.- Consulta</param>
        /// <returns></returns>
        private CONSULTAS_DUDAS setConsultasProd(int tipo)
        {
            // Holds the same data as the local record under production column names; no id is set
            // here, it is read back after the production save.
            CONSULTAS_DUDAS consulta = new CONSULTAS_DUDAS();
            consulta.nombreFarmacia = Tools.getLabel(lbFarmacia);
            consulta.numFarmacia = Tools.getLabel(lbNumFarmacia);

            consulta.tfnoADSL = userLogged.telefonoADSL;
            consulta.numAdminADSL = userLogged.nAdminADSL;
            consulta.telefono = tbTelefono.Text;
            consulta.movil = tbMovil.Text;
            consulta.email = tbEmail.Text;
            consulta.nombre = tbNombre.Text;
            consulta.consulta = tbConsulta.Text;
            consulta.fecha = DateTime.Now;
            consulta.tipoDeConsulta = tipo;

            // Same override as in the local record, so both copies carry the same ADSL values when
            // built under the same connection state.
            if (Tools.OKConnection())
            {
                consulta.tfnoADSL = farmaciaLogged.telefonoADSL;
                consulta.numAdminADSL = farmaciaLogged.numAdmADSL;
            }
         
            return consulta;
        }

        private void tbConsulta_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
