/*
 * A WPF window lets the logged pharmacy build a product request and send it. The constructor loads
 * the non-deleted products into the grid, resolves the pharmacy from Tools and fills the warehouse
 * combo. The quantity text boxes and the plus/minus buttons change the ProductDTO objects in the
 * grid's list, rebind a copy of that list and call Validate. Validate enables sending only when
 * some quantity is nonzero, hasFarm is true and a warehouse is selected. btnEnviar_Click saves the
 * header and lines to the production database on a BackgroundWorker, then copies them into the
 * local database under the same request id.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FontAwesome.WPF;
using CaldaVel.DTO;
using CaldaVel.Models.local;
using CaldaVel.Utils;
using L_PETICIONES_CABECERA = CaldaVel.Models.local.L_PETICIONES_CABECERA;
using L_PETICIONES_LINEAS = CaldaVel.Models.local.L_PETICIONES_LINEAS;
using PETICIONES_CABECERA = CaldaVel.Models.prod.PETICIONES_CABECERA;
using PETICIONES_LINEAS = CaldaVel.Models.prod.PETICIONES_LINEAS;
using PETICIONES_PRODUCTOS = CaldaVel.Models.prod.PETICIONES_PRODUCTOS;
using ALMACENES = CaldaVel.Models.prod.ALMACENES;
using System.Text.RegularExpressions;
using CaldaVel.Models.prod;
using System.ComponentModel;

namespace CaldaVel.Views.Peticiones
{
    /// <summary>
    /// Lógica de interacción para Question.xaml
    /// </summary>
    public partial class Question
    {
        private L_USUARIOS userLogged;
        /// <summary>
        /// Set in the constructor and again by myAlmacen. A non-null value here after the
        /// constructor's lookup is what makes hasFarm true.
        /// </summary>
        private CONTACTOS_NAVISION farmaciaLogged;
        public bool hasFarm = false;

        public Question()
        {
            InitializeComponent();
            // The products are queried from the production database before the connection check
            // below runs.
            ListToDatagrid(GetProductos());
            userLogged = Tools.GetLoggedUser();

            var ckFarmData = "Sin Conexión";
            // The button starts disabled, and only Validate can enable it.
            btnEnviar.IsEnabled = false;
            if (Tools.OKConnection())
            {
                ckFarmData = Tools.getFarmacia();
                if (ckFarmData != "")
                {
                    // The value read from Tools is the pharmacy id as text, so it must parse as an
                    // int.
                    farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(ckFarmData));
                }
            }
            else
            {
                btnEnviar.Content = "Sin conexion";
            }
            // An empty value means a connection exists but no pharmacy is set. Without a
            // connection or a pharmacy hasFarm stays false, so Validate never enables sending.
            if (ckFarmData == "")
            {
                ckFarmData = "Sin farmacia";
                btnEnviar.Content = ckFarmData;
            }
            else if (farmaciaLogged != null)
            {
                hasFarm = true;
            }

            // The header builders later read this label back and convert it to the pharmacy
            // number. Because hasFarm requires a found pharmacy, the label holds the numeric id
            // whenever sending can be enabled.
            lbNumFarmacia.Content = ckFarmData;

            chargeAlmacenes();
        }

        /**
         * Mira si la farmacia en Session tiene un almacen asociado.
         */
        public string myAlmacen() { 
            // Returns an empty string when no pharmacy is set or its id is "0". As a side effect
            // it reloads farmaciaLogged.
            string myAlmacen = "";
            string ckFarmData = Tools.getFarmacia();
            if (ckFarmData != "" && ckFarmData != "0")
            {
                //Si la farmacia no es nula or cero
                farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(ckFarmData));
                int idFarma = Convert.ToInt32(ckFarmData);
                using (var ctx = new syvodex_web_prodEntities())
                {
                    // Reads the warehouse name stored on the pharmacy's contact record.
                    myAlmacen = ctx.CONTACTOS_NAVISION.FirstOrDefault(x => x.idContactoNavision == idFarma).almacen;
                }
            }
            return myAlmacen;
        }

        /**
         * Llamada al get sync almacenes y set al combo.
         */
        public void chargeAlmacenes()
        {
            List<ALMACENES> myList;
            using (var ctx = new syvodex_web_prodEntities())
            {
                myList = ctx.ALMACENES.ToList();
            }
            // The combo items are plain warehouse names. Setting SelectedValue to the pharmacy's
            // warehouse preselects the matching entry. If no entry matches, nothing is selected
            // and Validate keeps sending disabled.
            var miAlmacen = myAlmacen();
            if (myList.Count > 0)
            {
                foreach (var item in myList)
                {
                    comboAlmacenes.Items.Add(item.nombreAlmacen.ToString());
                }
                comboAlmacenes.SelectedValue = miAlmacen.ToString();
            }
            else
            {
                // With no warehouses in the database, the pharmacy's own warehouse becomes the
                // only item, which may be an empty string. It is not selected until the user picks
                // it.
                comboAlmacenes.Items.Add(miAlmacen);
            }
        }

      

        /// <summary>
        /// idPeticion is left unset here. The database fills it on the first SaveChanges in
        /// btnEnviar_Click.
        /// </summary>
        private PETICIONES_CABECERA setConsultasCabeceraProd()
        {
            return new PETICIONES_CABECERA
            {
                contacto_Navision = Convert.ToInt32(Tools.getLabel(lbNumFarmacia)),
                fechaPeticion = DateTime.Now,
                almacen = comboAlmacenes.SelectedItem.ToString()
            };
        }

        /// <summary>
        /// Called with 0. The real id is written into idPeticion once the production header has
        /// been saved.
        /// </summary>
        private L_PETICIONES_CABECERA setConsultasCabeceraLocal(long idPet)
        {
            return new L_PETICIONES_CABECERA
            {
                contacto_Navision = Convert.ToInt32(Tools.getLabel(lbNumFarmacia)),
                fechaPeticion = DateTime.Now,
                idPeticion = idPet,
                almacen = comboAlmacenes.SelectedItem.ToString()
            };
        }



        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            // Checking and clearing IsEnabled before starting the worker stops a second click from
            // sending the request twice. The completion handler hides the button whatever the
            // outcome, so each window sends at most once.
            if (btnEnviar.IsEnabled)
            {
                btnEnviar.IsEnabled = false;
                // The local context is created on the UI thread, used inside DoWork, and disposed
                // only in RunWorkerCompleted.
                var dbl = new COFALOCALEntities();

                var consultaCabeceraLocal = setConsultasCabeceraLocal(0);
                var consultaCabeceraProd = setConsultasCabeceraProd();

                // Only products with a positive quantity become request lines. The grid's source
                // collection is cast to the List<ProductDTO> type that ListToDatagrid binds.
                var listProducts = ((List<ProductDTO>)myDataGrid.Items.SourceCollection).Where(x => x.cantidad > 0).ToList();
                // Both line lists are built with request id 0. Each line is renumbered after the
                // header insert returns its generated id.
                var consultaLineasLocal = CaldaVel.BL.ProductManagement.getConsultaLineasLocal(0, listProducts);
                var consultaLineasLocalFinal = new List<L_PETICIONES_LINEAS>();
                var consultaLineasProd = CaldaVel.BL.ProductManagement.getConsultaLineasProd(0, listProducts);
                var consultaLineasProdFinal = new List<PETICIONES_LINEAS>();
                // Stays true unless saving the production lines reports no rows. The local header
                // copies this value into isSended.
                bool enviado = true;
                int idCab = 0;


                loadingImg.Visibility = Visibility.Visible;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += delegate
                {
                    try
                    {
                        try
                        {
                            using (var ctx = new syvodex_web_prodEntities())
                            {
                                ctx.PETICIONES_CABECERA.Add(consultaCabeceraProd);

                                if (ctx.SaveChanges() > 0)
                                {
                                    idCab = consultaCabeceraProd.idPeticion;

                                    // Select with a side effect changes the same line objects, and
                                    // ToList forces it to run before AddRange.
                                    consultaLineasProdFinal = consultaLineasProd.Select(c => { c.idPeticion = idCab; return c; }).ToList();
                                    ctx.PETICIONES_LINEAS.AddRange(consultaLineasProdFinal);

                                    if (ctx.SaveChanges() <= 0)
                                    {
                                        enviado = false;
                                    }

                                    // The local header and lines are saved only after the
                                    // production header exists, so they carry the production
                                    // idPeticion.
                                    consultaCabeceraLocal.idPeticion = idCab;
                                    consultaCabeceraLocal.isSended = enviado;
                                    dbl.L_PETICIONES_CABECERA.Add(consultaCabeceraLocal);
                                    dbl.SaveChanges();


                                    consultaLineasLocalFinal = consultaLineasLocal.Select(c => { c.idPeticion = idCab; return c; }).ToList();
                                    dbl.L_PETICIONES_LINEAS.AddRange(consultaLineasLocalFinal);
                                    dbl.SaveChanges();


                                    // A third save marks the production header as sent, with
                                    // emailEnviado false.
                                    if (enviado)
                                    {
                                        consultaCabeceraProd.emailEnviado = false;
                                        consultaCabeceraProd.isSended = enviado;
                                        ctx.SaveChanges();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // DoWork runs off the UI thread, so labels are changed through the
                            // Dispatcher. Code 1 marks a failure in the database work.
                            Dispatcher.Invoke(() =>
                            {
                                lblGenerated.Visibility = Visibility.Hidden;
                                iconOK.Visibility = Visibility.Hidden;
                                lblError.Visibility = Visibility.Visible;
                                lblError.Content = "Se ha producido un error al enviar el pedido#error code 1";
                            });
                            Logger.Log(ex, "", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Code 2 marks an exception that escapes the inner handler itself.
                        Dispatcher.Invoke(() =>
                        {
                            lblGenerated.Visibility = Visibility.Hidden;
                            iconOK.Visibility = Visibility.Hidden;
                            lblError.Visibility = Visibility.Visible;
                            lblError.Content = "Se ha producido un error al enviar el pedido#error code 2";
                        });
                        Logger.Log(ex, "", true);
                    }
                };
                worker.RunWorkerCompleted += delegate
                {
                    loadingImg.Visibility = Visibility.Hidden;
                    dbl.Dispose();
                    // Success is decided by whether a catch block made lblError visible.
                    if (lblError.Visibility != Visibility.Visible)
                    {
                        lblGenerated.Visibility = Visibility.Visible;
                        iconOK.Visibility = Visibility.Visible;
                    }
                    btnEnviar.Visibility = Visibility.Hidden;
                };
                worker.RunWorkerAsync();
            }
        }




        /// <summary>
        /// Assigning a different list instance changes the DataContext, which makes the grid
        /// rebind. The edit handlers copy the list into a new list for this reason.
        /// </summary>
        public void ListToDatagrid(List<ProductDTO> myList)
        {
            myDataGrid.DataContext = myList;
        }

        public static List<ProductDTO> GetProductos()
        {
            List<ProductDTO> myData;

            using (var context = new syvodex_web_prodEntities())
            {
                // Keeps rows whose borradoLogico is false or null.
                myData = BL.ProductManagement.mapperProduct(context.PETICIONES_PRODUCTOS.Where(x => x.borradoLogico != true).ToList());
            }

            return myData;
        }

        /// <summary>
        /// Blocks copy, cut and paste, so quantities only arrive through typed text that
        /// NumberValidationTextBox checks.
        /// </summary>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            { e.Handled = true; }
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input containing a non-digit, so the box never gets signs or separators.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
            if (e.Handled == false)
            {
                TextBox box = (TextBox)sender;
                object idProduct = box.Tag;
                // The whole field as it reads with the typed character. Typing 6 with multiplo 3
                // sets the quantity to 6, and 15 sets it to 15, but 5 sets it to 0. Values that are
                // not a multiple of multiplo fall back to 0.
                int.TryParse(box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text), out int cantidad);

                var myList = (List<ProductDTO>)myDataGrid.Items.SourceCollection;
                // The text box Tag carries the product id, and it is matched against the list by
                // string form.
                var producto = myList.Find(x => x.idProduct.ToString() == idProduct.ToString());

                if (cantidad % producto.multiplo == 0)
                {
                    producto.cantidad = cantidad;
                }
                else
                {
                    producto.cantidad = 0;
                }

                List<ProductDTO> list = new List<ProductDTO>();
                foreach (var mirow in myList)
                {
                    list.Add(mirow);
                }

                ListToDatagrid(list);
            }

            // Validate runs even when the keystroke was rejected.
            Validate();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            object idProduct = ((Button)sender).Tag;
            var btnClck = ((Button)sender).Name;

            var myList = (List<ProductDTO>)myDataGrid.Items.SourceCollection;
            var producto = myList.Find(x => x.idProduct.ToString() == idProduct.ToString());

            // Buttons whose name contains "Min" decrement. Every other button increments.
            if (btnClck.Contains("Min"))
            {
                // Steps by multiplo, for example 6 → 3 → 0 with multiplo 3. A quantity of 0 stays
                // at 0.
                producto.cantidad = producto.cantidad > 0 ? producto.cantidad - producto.multiplo : 0;
            }
            else
            {
                producto.cantidad += producto.multiplo;
            }

            List<ProductDTO> list = new List<ProductDTO>();
            foreach (var mirow in myList)
            {
                list.Add(mirow);
            }

            ListToDatagrid(list);
            Validate();
        }

        public void Validate()
        {
            try
            {
                // Sending needs at least one product with a nonzero quantity, a resolved pharmacy
                // and a selected warehouse.
                if (((List<ProductDTO>)myDataGrid.Items.SourceCollection).Find(x => x.cantidad != 0) != null && hasFarm && comboAlmacenes.SelectedItem != null)
                {
                    btnEnviar.IsEnabled = true;
                    // Green with a hand cursor marks the button as usable.
                    btnEnviar.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#157448");
                    btnEnviar.Cursor = Cursors.Hand;
                }
                else
                {
                    btnEnviar.IsEnabled = false;
                    btnEnviar.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#CCCCCC");
                    btnEnviar.Cursor = Cursors.Help;
                }
            }
            catch
            {
                // Any exception, such as a failed cast of the source collection, leaves sending
                // disabled.
                btnEnviar.IsEnabled = false;
                btnEnviar.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#CCCCCC");
                btnEnviar.Cursor = Cursors.Help;
            }
        }

        /// <summary>
        /// Choosing a warehouse is one of the send conditions, so the button state is checked
        /// again.
        /// </summary>
        private void comboAlmacenes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Validate();
        }
    }
}
