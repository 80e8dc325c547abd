/*
 * Collects a dispensing query, validates it and stores it in a remote database and a local one on
 * a background thread. The constructor fills the contact fields from the logged user and replaces
 * them with the pharmacy's when a connection and a pharmacy number are available; otherwise it
 * disables sending. A send click validates the form, builds both records from the controls, saves
 * the remote one, then saves the local one flagged with whether the remote save worked. When the
 * work ends, the button becomes a close button that removes this control from its parent.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using CaldaVel.Resources;
using FontAwesome.WPF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Toolkit.Uwp.Notifications;

namespace CaldaVel.Views.Dispensacion
{
	/// <summary>
	/// Lógica de interacción para Question.xaml
	/// </summary>
	public partial class Question : UserControl
	{
        public double myHeight
        {
            get;
            set;
        }

        private L_USUARIOS userLogged;
        private CONTACTOS_NAVISION farmaciaLogged;

        public Question()
        {
            InitializeComponent();
            userLogged = Tools.GetLoggedUser();
            this.myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            // This stays "Sin Conexión" when offline, and only an empty result from getFarmacia on
            // the connected path leads to the block at the end.
            string numfarmacia = "Sin Conexión";
            lbError.Visibility = Visibility.Collapsed;
            lbFarmacia.Content = userLogged.nombre;
            tbTelefono.Text = userLogged.telefono;
            tbMovil.Text = userLogged.movil;
            tbEmail.Text = userLogged.email;
            if (Tools.OKConnection())
            {
                btnEnviar.IsEnabled = true;
                numfarmacia = Tools.getFarmacia();
                if (numfarmacia != "")
                {
                    // The mobile box keeps the user's value, since only the name, phone and email
                    // come from the pharmacy record.
                    farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(numfarmacia));
                    lbFarmacia.Content = farmaciaLogged.nombre;
                    tbTelefono.Text = farmaciaLogged.telefono;
                    tbEmail.Text = farmaciaLogged.email;
                }
            }
            else
            {
                btnEnviar.IsEnabled = false;
                btnEnviar.Content = "Sin conexion";
            }
            lbNumFarmacia.Content = numfarmacia;
            // This is reachable only when connected, and it turns sending off again after the
            // connected branch enabled it.
            if(numfarmacia == "")
            {
                btnEnviar.IsEnabled = false;
                btnEnviar.Content = "Sin farmacia";
                lbNumFarmacia.Content = "Sin farmacia disponible";
                lbFarmacia.Content = "Sin farmacia disponible";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// CLICKS
        /// </summary>
        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            // After a finished send the close handler is also attached, so one click reaches both
            // handlers, and this check makes this one do nothing then.
            if (!btnEnviar.Content.Equals("Cerrar"))
            {
                // The local context is created here and disposed in RunWorkerCompleted, so it
                // outlives the worker.
                COFALOCALEntities dbl = new COFALOCALEntities();
                // Both records are built on the UI thread because they read the form controls,
                // which DoWork cannot touch.
                CONSULTAS_DISPENSACION consultaProd = setConsultasProd();
                L_CONSULTAS_DISPENSACION consultaLocal = setConsultasLocal();
                string error = "";
                string validacion = this.formValidator();
                // error and enviado are captured by both lambdas: they are written in DoWork and
                // read in RunWorkerCompleted.
                bool enviado = true;
                if (string.IsNullOrEmpty(validacion))
                {
                    lbError.Content = "";
                    loadingImg.Visibility = Visibility.Visible;
                    // No second click while the query is being saved.
                    btnEnviar.IsEnabled = false;
                    BackgroundWorker sendQuestion = new BackgroundWorker();
                    sendQuestion.DoWork += (s, f) =>
                    {
                        try
                        {
                            // A failure of the first remote save is caught on its own, so the
                            // query is still stored locally with isSended false.
                            try
                            {
                                using (syvodex_web_prodEntities dbp = new syvodex_web_prodEntities())
                                {
                                    dbp.CONSULTAS_DISPENSACION.Add(consultaProd);
                                    dbp.SaveChanges();
                                }
                            }
                            catch (Exception ex)
                            {
                                enviado = false;
                                error = TextError.ConnectionFAIL + Environment.NewLine + TextError.QueryConnection;
                                Logger.Log(ex);
                            }
                            // The second context attaches the already saved entity, so the changes
                            // below go out as an update, and the remote id is copied into the
                            // local record here, replacing the value it was built with.
                            if (enviado)
                            {
                                using (syvodex_web_prodEntities dbp = new syvodex_web_prodEntities())
                                {
                                    dbp.CONSULTAS_DISPENSACION.Attach(consultaProd);
                                    consultaProd.isSended = enviado;
                                    consultaLocal.idConsulta = consultaProd.idConsulta;
                                    consultaProd.emailEnviado = false;
                                    dbp.SaveChanges();
                                }
                            }
                            // The local save happens in both cases, and any exception from it or
                            // from the remote update replaces error with the generic message.
                            consultaLocal.isSended = enviado;
                            dbl.L_CONSULTAS_DISPENSACION.Add(consultaLocal);
                            dbl.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            error = string.Format(TextError.InesperatedError, Environment.NewLine);
                            Logger.Log(ex);
                        }
                        
                    };

                    // This runs back on the UI thread. The form switches to its finished state
                    // whether or not an error occurred, and the error label is shown even when
                    // empty; the success icon and label only when it is.
                    sendQuestion.RunWorkerCompleted += (s, f) =>
                    {
                        loadingImg.Visibility = Visibility.Collapsed;
                        lbError.Content = error;
                        atError.Text = error;
                        lbError.Visibility = Visibility.Visible;

                        dbl.Dispose();
                        btnEnviar.Content = "Cerrar";
                        btnEnviar.IsEnabled = true;
                        // The handler is attached only here, and since Content stays "Cerrar", the
                        // send branch cannot run again to attach it a second time.
                        btnEnviar.Click += new RoutedEventHandler(btnEnviar_ClickClose);
                        if (string.IsNullOrEmpty(error))
                        {
                            lblGenerated.Visibility = Visibility.Visible; iconOK.Visibility = Visibility.Visible;
                        }
                    };
                    sendQuestion.RunWorkerAsync();
                }
                else
                {
                    // The button stays enabled so the user can correct the fields and send again.
                    atError.Text = validacion;
                    lbError.Visibility = Visibility.Visible;
                    error = validacion;
                }
            }

        }
        /// <summary>
        /// Asks the main window to close the view, then empties the hosting ContentControl, and the
        /// cast requires the parent to be a ContentControl.
        /// </summary>
        private void btnEnviar_ClickClose(object sender, RoutedEventArgs e)
        {
            ((Main)Window.GetWindow(this)).closeView();
            ((ContentControl)this.Parent).Content = null;
        }




        /// <summary>
        /// FUNCIONES AUXILIARES
        /// </summary>
        private void disabledAllInputs()
        {
            // Covers every text box, the date picker and the selector, but leaves the send button
            // as it is.
            tbTelefono.IsEnabled = false;
            tbMovil.IsEnabled = false;
            tbEmail.IsEnabled = false;
            tbConsulta.IsEnabled = false;
            tbCodigosPD.IsEnabled = false;
            tbSIP.IsEnabled = false;
            dpFechaDispensacion.IsEnabled = false;
            lbDispensable.IsEnabled = false;
        }

        /// <summary>
        /// Returns an empty string when every rule passes, otherwise a heading followed by the
        /// missing items. Each failing control is marked red and each passing one cleared, so a
        /// later attempt reflects the current input.
        /// </summary>
        private string formValidator()
		{
            string  errores = "";
            // At least one contact channel is required, and all three boxes are marked when none
            // is filled.
            if (String.IsNullOrEmpty(tbMovil.Text) && 
                String.IsNullOrEmpty(tbTelefono.Text) && 
                String.IsNullOrEmpty(tbEmail.Text))
            {
                Tools.makeTBoxRed(tbMovil);
                Tools.makeTBoxRed(tbTelefono);
                Tools.makeTBoxRed(tbEmail);
                lbErrorContact.Visibility = Visibility.Visible;
                errores += ", " +TextMessages.FomaContacto;
            }else
            {
                Tools.deleteTBoxRed(tbMovil);
                Tools.deleteTBoxRed(tbTelefono);
                Tools.deleteTBoxRed(tbEmail);
                lbErrorContact.Visibility = Visibility.Collapsed;
            }
            if (String.IsNullOrEmpty(tbSIP.Text))
            {
                Tools.makeTBoxRed(tbSIP);
                errores += ", " + TextMessages.SIP;
            }
            else
            {
                Tools.deleteTBoxRed(tbSIP);
            }
            if (String.IsNullOrEmpty(dpFechaDispensacion.Text))
            {
                Tools.makeDateRed(dpFechaDispensacion);
                errores += ", " + TextMessages.FechaHoraDisp;
            }
            else
            {
                Tools.deleteDateRed(dpFechaDispensacion);
            }
            if (String.IsNullOrEmpty(tbCodigosPD.Text))
            {
                Tools.makeTBoxRed(tbCodigosPD);
                errores += ", " + TextMessages.CodNacProdDisp;
            }
            else
            {
                Tools.deleteTBoxRed(tbCodigosPD);
            }
            if (String.IsNullOrEmpty(tbConsulta.Text))
            {
                Tools.makeTBoxRed(tbConsulta);
                errores += ", " + TextMessages.Consulta;
            }
            else
            {
                Tools.deleteTBoxRed(tbConsulta);
            }
            if (!String.IsNullOrEmpty(errores))
            {
                // Strips the leading separator, so ", A, B" becomes "A, B" before the heading and
                // a newline are put in front.
                errores = errores.Substring(2, errores.Length-2);
                errores = TextMessages.DatosNecesarios +Environment.NewLine+ errores;
            }
            return errores;
        }
        /// <summary>
        /// idConsulta starts as Tools.maxCONSULTAS_DISPENSACION() and is replaced by the remote id
        /// when the remote save works. comprobadaDispensacion is true only when the selected
        /// ComboBoxItem's text is exactly "SI".
        /// </summary>
        private L_CONSULTAS_DISPENSACION setConsultasLocal()
        {
            return new L_CONSULTAS_DISPENSACION()
            {
                idConsulta = Tools.maxCONSULTAS_DISPENSACION(),
                nombreFarmacia = Tools.getLabel(lbFarmacia),
                numFarmacia = Tools.getLabel(lbNumFarmacia),
                telefono = tbTelefono.Text,
                movil = tbMovil.Text,
                email = tbEmail.Text,
                fechaHoraDispensacion = Parse.parseDateTime(dpFechaDispensacion.Text),
                sip = tbSIP.Text,
                codigoProducto = tbCodigosPD.Text,
                comprobadaDispensacion = ((ComboBoxItem)lbDispensable.SelectedItem).Content.ToString().Equals("SI"),
                consulta = tbConsulta.Text,
                fecha = DateTime.Now
            };
        }

        /// <summary>
        /// Uses the same field values as the local record but sets no idConsulta, because the id is
        /// read from this entity after its first save.
        /// </summary>
        private CONSULTAS_DISPENSACION setConsultasProd()
        {
            return new CONSULTAS_DISPENSACION()
            {
                nombreFarmacia = Tools.getLabel(lbFarmacia),
                numFarmacia = Tools.getLabel(lbNumFarmacia),
                telefono = tbTelefono.Text,
                movil = tbMovil.Text,
                email = tbEmail.Text,
                fechaHoraDispensacion = Parse.parseDateTime(dpFechaDispensacion.Text),
                sip = tbSIP.Text,
                codigoProducto = tbCodigosPD.Text,
                comprobadaDispensacion = ((ComboBoxItem)lbDispensable.SelectedItem).Content.ToString().Equals("SI"),
                consulta = tbConsulta.Text,
                fecha = DateTime.Now
            };
        }

    }
}
