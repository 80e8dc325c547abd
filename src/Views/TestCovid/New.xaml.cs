/*
 * Form for recording a COVID test result against the logged user and their pharmacy. The
 * constructor resets the fields and, when online, looks up the pharmacy and keeps its code and
 * name plus the user's data in fields. It also loads test types into cbFabricanteCovid, and any
 * failed step leaves the send button disabled. Sending validates through ComprobarCampos, builds a
 * TEST_COVID from the form and those fields and passes it to TestCovidManager, after which the
 * new-request button resets the form. A 14 or 15 character code in the SIP box can be turned by
 * TestCovidManager into the SIP and date values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.DTOs;
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Models.Query;
using CaldaVel.Utils;

namespace CaldaVel.Views.TestCovid
{
    public partial class New : UserControl
    {
        private L_USUARIOS userLogged;
        private CONTACTOS_NAVISION farmaciaLogged;
        private MySQLConnectionByQuery mysql;
        private readonly TestCovidManager testCovidManager = new TestCovidManager();
        /// <summary>
        /// Pharmacy and user data sent with each test. They stay empty unless the pharmacy lookup
        /// in the constructor succeeds.
        /// </summary>
        private string codigoFarmacia = "";
        private string origenFarmacia = "";
        private string farmaceutico = "";
        private string colegiado = "";

        public New()
        {
            InitializeComponent();
            // CleanValues enables the send button, so it must run before the checks below that may
            // disable it.
            CleanValues();
            userLogged = Tools.GetLoggedUser();
            // Shown as-is in the pharmacy number label when the connection check fails.
            string numFarmacia = "Sin Conexión";
            lbFarmaciaTestCovid.Content = userLogged.nombre;
            if (Tools.OKConnection())
            {
                numFarmacia = Tools.getFarmacia();
                if (numFarmacia != "")
                {
                    // Convert.ToInt32 needs numFarmacia to hold an integer.
                    farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(numFarmacia));
                    if (farmaciaLogged != null)
                    {
                        lbFarmaciaTestCovid.Content = farmaciaLogged.nombre;
                        try
                        {
                            int longitud = farmaciaLogged.idContactoNavision.ToString().Length;
                            // Keeps the last three digits of the id, so 12345 gives "345". An id
                            // under three digits makes Substring throw, and the whole id is used
                            // instead, so 42 stays "42".
                            codigoFarmacia = farmaciaLogged.idContactoNavision.ToString().Substring(longitud - 3, 3);
                        }
                        catch (Exception)
                        {
                            codigoFarmacia = farmaciaLogged.idContactoNavision.ToString();
                        }
                        origenFarmacia = farmaciaLogged.nombre;
                        farmaceutico = userLogged.nombre;
                        colegiado = userLogged.idContactoNavision.ToString();
                    }
                    else
                    {
                        btnEnviarTestCovid.IsEnabled = false;
                        btnEnviarTestCovid.Content = "Sin conexion";
                    }
                }
                else
                {
                    btnEnviarTestCovid.IsEnabled = false;
                    btnEnviarTestCovid.Content = "Sin conexion";
                }
            }
            else
            {
                btnEnviarTestCovid.IsEnabled = false;
                btnEnviarTestCovid.Content = "Sin conexion";
            }
            lbNumFarmaciaTestCovid.Content = numFarmacia;
            chargeTestCovidTipo();
            // Runs after the branches above, so an empty pharmacy number replaces their labels and
            // button text with the no-pharmacy ones.
            if (numFarmacia == "")
            {
                btnEnviarTestCovid.IsEnabled = false;
                btnEnviarTestCovid.Content = "Sin farmacia";
                lbNumFarmaciaTestCovid.Content = "Sin farmacia disponible";
                lbFarmaciaTestCovid.Content = "Sin farmacia disponible";
            }
        }

        /// <summary>
        /// Queries the types on every call and appends their names to the combo box without
        /// clearing it. It runs even when the connection check failed.
        /// </summary>
        public void chargeTestCovidTipo()
        {
            mysql = new MySQLConnectionByQuery();
            foreach (TCovidTipoDTO tipo in mysql.ChargeTCovidTipo())
            {
                cbFabricanteCovid.Items.Add(tipo.nombre.ToString());
            }
        }

        private void btnEnviarTestCovid_Click(object sender, RoutedEventArgs e)
        {
            // Disabled to stop repeated clicks while sending. ComprobarCampos enables it again
            // whatever it returns, and a sent test disables it until a new request.
            btnEnviarTestCovid.IsEnabled = false;
            if (!ComprobarCampos())
            {
                // ComprobarCampos has already checked the MM/AA shape, so both parts parse. For
                // example, "03/24" gives year 2024, month 3, day 1, and the day is always 1 with
                // the year always 2000 plus the two digits.
                string[] fecha = tbFechaExpediciónSIPTestCovid.Text.Split('/');
                DateTime fechaExpedicion = new DateTime(int.Parse(fecha[1]) + 2000, int.Parse(fecha[0]), 1);
                TEST_COVID testCovid = new TEST_COVID(codigoFarmacia, origenFarmacia, tbSIPTestCovid.Text, farmaceutico, colegiado, fechaExpedicion, cbResultTestCovid.Text, cbFabricanteCovid.Text);
                if (testCovidManager.InsertNewTestCovidLine(testCovid))
                {
                    lbMsgTestCovid.Content = "Petición enviada correctamente.";
                    btnEnviarTestCovid.IsEnabled = false;
                }
                else
                {
                    lbMsgTestCovid.Content = "Se ha producido algún error al enviar la petición. Revise su conexión y póngase en contacto con el Administrador de la Aplicación.";
                }
                // Shown after both success and failure so the user can start a new request.
                btnNuevaTestCovid.Visibility = Visibility.Visible;
            }
        }

        private void btnNuevaTestCovid_Click(object sender, RoutedEventArgs e)
        {
            CleanValues();
        }

        /// <summary>
        /// Resets the inputs to the MM/AA placeholder and empty choices, enables sending again and
        /// hides the new-request button.
        /// </summary>
        private void CleanValues()
        {
            lbMsgTestCovid.Content = "";
            tbSIPTestCovid.Text = "";
            tbFechaExpediciónSIPTestCovid.Text = "MM/AA";
            cbResultTestCovid.SelectedValue = "";
            cbFabricanteCovid.SelectedValue = "";
            btnEnviarTestCovid.IsEnabled = true;
            btnNuevaTestCovid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns true when a field is wrong and false when all are valid. It shows the message of
        /// the failing check, which is empty when all fields are valid.
        /// </summary>
        private bool ComprobarCampos()
        {
            int mes = 0;
            int anyo = 0;
            bool error = false;
            string mensaje = "";
            if (tbSIPTestCovid.Text == "")
            {
                mensaje = "El campo 'SIP' no puede estar vacío.";
                error = true;
            }
            // An empty SIP also fails this length test, and its message replaces the empty-field
            // one. From here on the else-if chain stops at the first failure, so only one date or
            // combo box problem is reported.
            if (tbSIPTestCovid.Text.Length < 6 || tbSIPTestCovid.Text.Length > 8)
            {
                mensaje = "El campo 'SIP' debe de tener entre 6 y 8 caracteres.";
                error = true;
            }
            else if (tbFechaExpediciónSIPTestCovid.Text == "")
            {
                mensaje = "El campo 'Fecha Expedición SIP' no puede estar vacío.";
                error = true;
            }
            else if (tbFechaExpediciónSIPTestCovid.Text == "MM/AA")
            {
                mensaje = "El campo 'Fecha Expedición SIP' no puede estar vacío.";
                error = true;
            }
            else if (tbFechaExpediciónSIPTestCovid.Text.Length != 5)
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe tener la estructura MM/AA.";
                error = true;
            }
            else if (tbFechaExpediciónSIPTestCovid.Text.Substring(2, 1) != "/")
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe tener la estructura MM/AA.";
                error = true;
            }
            else if (!int.TryParse(tbFechaExpediciónSIPTestCovid.Text.Substring(0, 2), out mes))
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe tener la estructura MM/AA.";
                error = true;
            }
            else if (mes < 1 || mes > 12)
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe de tener un mes válido.";
                error = true;
            }
            else if (!int.TryParse(tbFechaExpediciónSIPTestCovid.Text.Substring(3, 2), out anyo))
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe tener la estructura MM/AA.";
                error = true;
            }
            else if (anyo < 0 || anyo > 99)
            {
                mensaje = "El campo 'Fecha Expedición SIP' debe de tener un año válido (entre 00 y 99).";
                error = true;
            }
            else if (cbResultTestCovid.Text == "")
            {
                mensaje = "Seleccione un 'Resultado'.";
                error = true;
            }
            else if (cbFabricanteCovid.Text == "")
            {
                mensaje = "Seleccione un 'Fabricante - Nombre comercial (para AG)'.";
                error = true;
            }
            else if (cbFabricanteCovid.Text.Length > 200)
            {
                mensaje = "El nombre del fabricante excede el tamaño del campo Maximo 200 caracteres. Póngase en contacto con el Administrador de la Aplicación.";
                error = true;
            }
            lbMsgTestCovid.Content = mensaje;
            btnEnviarTestCovid.IsEnabled = true;
            return error;
        }

        private void search_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the date box whenever it gets focus. This removes the MM/AA placeholder but
            // also any date typed earlier.
            tbFechaExpediciónSIPTestCovid.Text = "";
        }

        private void btnComprobarSIP_Click(object sender, RoutedEventArgs e)
        {
            string codigoBarras = "";
            // Only text that is not a 6 to 8 character SIP and is 14 or 15 characters long is
            // treated as a barcode. The manager's results then overwrite both the SIP and the date
            // boxes.
            if (tbSIPTestCovid.Text.Length < 6 || tbSIPTestCovid.Text.Length > 8)
            {
                if (tbSIPTestCovid.Text.Length >= 14 && tbSIPTestCovid.Text.Length <= 15)
                {
                    codigoBarras = tbSIPTestCovid.Text;
                    tbSIPTestCovid.Text = testCovidManager.GetSipByBarCode(codigoBarras);
                    tbFechaExpediciónSIPTestCovid.Text = testCovidManager.GetDateByBarcode(codigoBarras);
                }
            }
        }

        private void uscTestCovid_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the SIP box once the form has loaded.
            tbSIPTestCovid.Focus();
        }

        private void cbFabricanteCovid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
