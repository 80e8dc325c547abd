/*
 * Shows nomenclator products with price changes in a grid. On construction, a BackgroundWorker
 * loads the data into resultados off the UI thread, and its completion handler hides the loading
 * visuals and calls ChargeProducts. ChargeProducts runs ProcessRules, which fills display columns,
 * defaults and red flags in place on the shared items. ApplyFilters then narrows the list by the
 * text boxes, and the result becomes the grid source and sets the count label. Pressing Enter
 * where KeyDownEvent is attached repeats that pass over the full resultados list, so the same item
 * objects go through ProcessRules on every search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CaldaVel.BL;
using CaldaVel.DTO;

namespace CaldaVel.Views.Nomenclator
{
    public partial class Changes : UserControl
    {
        /// <summary>
        /// Used only for the instance call that builds the table; the Charge_ loads are called
        /// statically on the class.
        /// </summary>
        public NomenclatorBL nomenclatorBL = new NomenclatorBL();

        /// <summary>
        /// Full list from the last load; it stays the initial empty list if the background work
        /// throws before assigning it.
        /// </summary>
        List<NomenclatorTableDTO> resultados = new List<NomenclatorTableDTO>();
        /// <summary>
        /// Filtered subset that is currently bound to the grid; each pass replaces it with a new
        /// list.
        /// </summary>
        List<NomenclatorTableDTO> resultadosAux = new List<NomenclatorTableDTO>();

        public Changes()
        {
            InitializeComponent();
            // The load is asynchronous, so the constructor returns before any data is shown.
            LoadDataGrid();
        }

        private void LoadDataGrid()
        {
            // DoWork runs on a thread-pool thread and touches no controls; RunWorkerCompleted runs
            // back on the UI thread, where the controls are updated.
            BackgroundWorker worker = new BackgroundWorker();            
            worker.DoWork += (s, f) => 
            {
                // The three static loads run in this order and before the table is built, all on
                // the worker thread.
                NomenclatorBL.Charge_LIST_PRODUCTOS_CAMBIOS_PRECIO();
                NomenclatorBL.Charge_LIST_COFAWIN_MAPEO_CAMPOs();
                NomenclatorBL.Charge_LIST_CATEGORIAS_PRODUCTOS();

                // This assignment is read by the completion handler once the worker finishes.
                resultados = nomenclatorBL.GetNomenclatorTableDTO_Cambios();
            };
            // Runs even when DoWork throws; f.Error is not inspected, so a failed load binds the
            // empty initial list and the label reads 'No hay resultados.'.
            worker.RunWorkerCompleted += (s, f) =>
            {
                this.loadingImg.Visibility = Visibility.Hidden;
                this.CanvasLoading.Visibility = Visibility.Hidden;
                this.tbLoading.Visibility = Visibility.Hidden;
                ChargeProducts(resultados);

            // The grid container becomes visible only after ChargeProducts has bound the data.
            GridPeticiones.Visibility = Visibility.Visible;
            };
            // RunWorkerAsync returns at once; this method is called only from the constructor, so
            // the worker runs once per instance.
            worker.RunWorkerAsync();
        }

        /*Filtrado por texto escrito en los filtros*/
        private List<NomenclatorTableDTO> ApplyFilters(List<NomenclatorTableDTO> list)
        {
            // A filter applies only when its box exists and holds text. Active filters combine
            // with AND, each Where narrowing the previous result. Matching is a case-insensitive
            // substring test made by upper-casing both sides, so 'ibu' finds 'IBUPROFENO 600'.
            if (this.tbCategory != null)
            {
                if (!String.IsNullOrEmpty(this.tbCategory.Text))
                {
                    list = list.Where(x => {
                        // ProcessRules gives categoriaProductoName no default, so a null value
                        // throws here, and the catch in ChargeProducts leaves the grid and label
                        // as they were.
                        return x.Producto.categoriaProductoName.ToUpper().Contains(this.tbCategory.Text.ToUpper());
                    }).ToList();
                }
            }

            // The code-PF box is matched against the codpresfarma column it sits above.
            if (this.tbCodePF != null)
            {
                if (!String.IsNullOrEmpty(this.tbCodePF.Text))
                {
                    list = list.Where(x => {
                        // ProcessRules replaces an empty codpresfarma with NO INFORMADO before
                        // this runs, so typing 'NO' here also matches products without a code.
                        return x.Producto.codpresfarma.ToUpper().Contains(this.tbCodePF.Text.ToUpper());
                    }).ToList();
                }
            }

            if (this.tbPFcheck != null)
            {
                if (!String.IsNullOrEmpty(this.tbPFcheck.Text))
                {
                    list = list.Where(x => {
                        // Like the category, pfcheck gets no default from ProcessRules.
                        return x.Producto.pfcheck.ToUpper().Contains(this.tbPFcheck.Text.ToUpper());
                    }).ToList();
                }
            }

            if (this.tbNationalCode != null)
            {
                if (!String.IsNullOrEmpty(this.tbNationalCode.Text))
                {
                    list = list.Where(x => {
                        // codesp is also defaulted to NO INFORMADO when empty, so that text is
                        // matchable here.
                        return x.Producto.codesp.ToUpper().Contains(this.tbNationalCode.Text.ToUpper());
                    }).ToList();
                }
            }

            if (this.tbComercialName != null)
            {
                if (!String.IsNullOrEmpty(this.tbComercialName.Text))
                {
                    list = list.Where(x => {
                        // descripcionprod is defaulted to NO INFORMADO when empty; the group cases
                        // that would copy descripcion into it do not run with the empty group
                        // passed by ChargeProducts.
                        return x.Producto.descripcionprod.ToUpper().Contains(this.tbComercialName.Text.ToUpper());
                    }).ToList();
                }
            }

            if (this.tbChange != null)
            {
                if (!String.IsNullOrEmpty(this.tbChange.Text))
                {
                    list = list.Where(x => {
                        // cambio is read from the item itself, not from Producto, and ProcessRules
                        // never touches it.
                        return x.cambio.ToUpper().Contains(this.tbChange.Text.ToUpper());
                    }).ToList();
                }
            }

            if (this.tbSituacion != null)
            {
                if (!String.IsNullOrEmpty(this.tbSituacion.Text))
                {
                    // Unlike the other boxes, this is an exact match: the typed text is
                    // upper-cased but situacion is not, so 'b' matches a situacion of 'B' and does
                    // not match 'BA'.
                    string search = this.tbSituacion.Text.ToUpper();

                    list = list.Where(x => {
                        return x.Producto.situacion == search;
                    }).ToList();
                }
            }

            return list;
        }

        private void KeyDownEvent(object sender, KeyEventArgs e)
        {
            // Only Return triggers a search; other keys do nothing, so typing alone does not
            // refilter.
            if (e.Key == Key.Return)
            {
                // The full resultados list is passed, not resultadosAux, so each search starts
                // from every loaded item rather than from the previous result.
                ChargeProducts(resultados);
            }
        }

        /// <summary>
        /// Reassigning the parameter here never changes the stored full list in resultados.
        /// </summary>
        private void ChargeProducts(List<NomenclatorTableDTO> productos)
        {
            // Any exception from the rules, the filters or the binding is swallowed, and the grid
            // and label keep whatever was set before the failure.
            try
            {
                // The empty group name matches no switch case in ProcessRules, so only its shared
                // defaults, supply text and red flags apply. The items are changed in place, so
                // resultados carries these changes into later searches.
                productos = ProcessRules(productos, "");
                resultadosAux = ApplyFilters(productos);

                // A new List is bound on every pass; List raises no change notifications, so
                // rebinding is how the grid shows new rows.
                dgNomenclator.ItemsSource = resultadosAux;

                // Wording by count: 3 items give 'Mostrando 3 resultados.', 1 item gives the
                // singular, and 0 gives 'No hay resultados.'.
                if (resultadosAux.Count > 1)
                {
                    labelCount.Content = "Mostrando " + resultadosAux.Count.ToString() + " resultados.";
                }
                else if (resultadosAux.Count == 1)
                {
                    labelCount.Content = "Mostrando 1 resultado.";
                }
                else
                { 
                    labelCount.Content = "No hay resultados.";
                }

                labelCount.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
            }
        }

        #region Reglas de cada grupo y reglas generales

        /// <summary>
        /// Changes each item in list in place and returns the same list. selectedItem picks a group
        /// case that sets colPrecioFacturacion and appends labelled lines to colInfo. Shared rules
        /// then default empty fields to NO INFORMADO, rebuild problemasSuministro and set tipoRojo.
        /// Each item has its own try, so an exception stops the remaining rules for that item only,
        /// and the loop moves on to the next one.
        /// </summary>
        private List<NomenclatorTableDTO> ProcessRules(List<NomenclatorTableDTO> list, string selectedItem)
        {
            // Serves as the display placeholder, and once it is written into codpresfarma or
            // codesp the filters can match it as text.
            string NO_INFORMADO = "NO INFORMADO";

            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    switch (selectedItem)
                    {
                        case "Productos farmacéuticos":
                            // Pharmaceutical products bill with preciofacturacion; any present
                            // value is shown, even zero, whereas the info price lines below need a
                            // value above 0.
                            list[i].colPrecioFacturacion = list[i].Producto.preciofacturacion.HasValue ? list[i].Producto.preciofacturacion.Value.ToString() : NO_INFORMADO;

                            // In every case, a new line is joined with '\n' only when colInfo
                            // already has text, so descripcion2 'X' plus precioreferencia 5 give
                            // 'Descripción: X\nPrecio referencia: 5'.
                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            if (list[i].Producto.precioreferencia.HasValue && list[i].Producto.precioreferencia.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio referencia: " + list[i].Producto.precioreferencia.Value.ToString();
                            }
                            if (list[i].Producto.preciomenoroficial.HasValue && list[i].Producto.preciomenoroficial.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor oficial: " + list[i].Producto.preciomenoroficial.Value.ToString();
                            }
                            if (list[i].Producto.preciomenorajustado.HasValue && list[i].Producto.preciomenorajustado.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor ajustado: " + list[i].Producto.preciomenorajustado.Value.ToString();
                            }
                            if (list[i].Producto.preciobajo.HasValue && list[i].Producto.preciobajo.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio más bajo: " + list[i].Producto.preciobajo.Value.ToString();
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.distribucioncomercial))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Distribución comercial: " + list[i].Producto.distribucioncomercial;
                            }
                            break;
                        case "Efectos y accesorios":
                            // From this group on, each case first copies desc_pfarma and
                            // descripcion into descripcionpf and descripcionprod, overwriting the
                            // loaded values. These are the fields the grid and the comercial-name
                            // filter read.
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            list[i].colPrecioFacturacion = list[i].Producto.preciofacturacion.HasValue ? list[i].Producto.preciofacturacion.Value.ToString() : NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            if (list[i].Producto.preciomenoroficial.HasValue && list[i].Producto.preciomenoroficial.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor oficial: " + list[i].Producto.preciomenoroficial.Value.ToString();
                            }
                            if (list[i].Producto.preciomenorajustado.HasValue && list[i].Producto.preciomenorajustado.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor ajustado: " + list[i].Producto.preciomenorajustado.Value.ToString();
                            }
                            if (list[i].Producto.preciobajo.HasValue && list[i].Producto.preciobajo.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio más bajo: " + list[i].Producto.preciobajo.Value.ToString();
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.distribucioncomercial))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Distribución comercial: " + list[i].Producto.distribucioncomercial;
                            }
                            break;
                        case "Dietas":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            // Dietas, Fórmulas magistrales, Disfunción eréctil and Tiras reactivas
                            // bill with preciomaximofinanciacion instead of preciofacturacion.
                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.distribucioncomercial))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Distribución comercial: " + list[i].Producto.distribucioncomercial;
                            }
                            break;
                        case "Fórmulas magistrales":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.financiacion))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Financiación: " + list[i].Producto.financiacion;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.aportacion))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Aportación: " + list[i].Producto.aportacion;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.visado))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Visado: " + list[i].Producto.visado;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.caducidadendias))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Caducidad en días: " + list[i].Producto.caducidadendias;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.formafarmaceutica))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Forma farmacéutica: " + list[i].Producto.formafarmaceutica;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.viaadministracion))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Vía Administración: " + list[i].Producto.viaadministracion;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.materiaprima))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Materia prima: " + list[i].Producto.materiaprima;
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.excipiente))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Excipiente: " + list[i].Producto.excipiente;
                            }
                            // cantidadunitaria is listed whenever it has a value, zero included,
                            // unlike the price lines.
                            if (list[i].Producto.cantidadunitaria.HasValue)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Cantidad unitaria: " + list[i].Producto.cantidadunitaria.Value.ToString();
                            }
                            if (!string.IsNullOrEmpty(list[i].Producto.unidadcantidad))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Unidad cantidad: " + list[i].Producto.unidadcantidad;
                            }
                            break;
                        case "Vacunas hipoalergénicas":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            // Vaccines always show NO INFORMADO as their billing price, whatever
                            // the product holds.
                            list[i].colPrecioFacturacion = NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            break;
                        case "Disfunción eréctil":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            // pvpiva is appended only in this group, and only when above 0.
                            if (list[i].Producto.pvpiva.HasValue && list[i].Producto.pvpiva.Value > 0)
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio + IVA: " + list[i].Producto.pvpiva.Value.ToString();
                            }
                            break;
                        case "Tiras reactivas":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;
                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : NO_INFORMADO;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }
                            break;
                    }

                    // Runs for every item whatever the group. The Contains check stops 'No
                    // sustituible' from being appended again when the same item passes through on
                    // a later search. The flag must read 'si' after lower-casing, so 'Sí' with an
                    // accent does not match.
                    if (!string.IsNullOrEmpty(list[i].Producto.noSustituible) && list[i].Producto.noSustituible.ToLower().Equals("si") && !list[i].colInfo.Contains("sustituible"))
                    {
                        list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "No sustituible";
                    }


                    // Defaults come after the group cases, so values those cases copy count before
                    // the fallback. They also keep the ToUpper calls in ApplyFilters on
                    // codpresfarma, codesp and descripcionprod from meeting an empty value.
                    if (string.IsNullOrEmpty(list[i].Producto.codpresfarma))
                    {
                        list[i].Producto.codpresfarma = NO_INFORMADO;
                    }
                    if (string.IsNullOrEmpty(list[i].Producto.codesp))
                    {
                        list[i].Producto.codesp = NO_INFORMADO;
                    }
                    if (string.IsNullOrEmpty(list[i].Producto.descripcionpf))
                    {
                        list[i].Producto.descripcionpf = NO_INFORMADO;
                    }
                    if (string.IsNullOrEmpty(list[i].Producto.descripcionprod))
                    {
                        list[i].Producto.descripcionprod = NO_INFORMADO;
                    }

                    if (string.IsNullOrEmpty(list[i].colPrecioFacturacion))
                    {
                        list[i].colPrecioFacturacion = NO_INFORMADO;
                    }
                    // When nothing was appended, colInfo ends as NO INFORMADO; on a later pass
                    // that text is non-empty, so any new line is joined after it.
                    if (string.IsNullOrEmpty(list[i].colInfo))
                    {
                        list[i].colInfo = NO_INFORMADO;
                    }

                    // Reset on each pass so that repeated calls do not accumulate supply text.
                    // Each of the next three lines adds a '\n' whenever text already exists, even
                    // when its own part is empty, so an end date alone gives 'Hasta dd/MM/yyyy'
                    // followed by one newline.
                    list[i].problemasSuministro = "";
                    if (list[i].Producto.problemasSuministroFechaInicio.HasValue || list[i].Producto.problemasSuministroFechaFin.HasValue ||
                        !string.IsNullOrEmpty(list[i].Producto.problemasSuministroObservaciones))
                    {
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (list[i].Producto.problemasSuministroFechaInicio.HasValue ? "Desde " + list[i].Producto.problemasSuministroFechaInicio.Value.ToString("dd/MM/yyyy") : "");
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (list[i].Producto.problemasSuministroFechaFin.HasValue ? "Hasta " + list[i].Producto.problemasSuministroFechaFin.Value.ToString("dd/MM/yyyy") : "");
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (!string.IsNullOrEmpty(list[i].Producto.problemasSuministroObservaciones) ? list[i].Producto.problemasSuministroObservaciones.ToString() : "");
                    }

                    // Null codes become empty strings so the Equals checks below cannot throw.
                    string currentSituation = list[i].Producto.situacion != null ? list[i].Producto.situacion : "";
                    string currentCommercialDistribution = list[i].Producto.distribucioncomercial != null ? list[i].Producto.distribucioncomercial : "";

                    // Red marking: distribution 'PS' or 'N', or situation 'B' or 'S', all compared
                    // case-sensitively. tipoRojo is only ever set to true here and never reset, so
                    // an item flagged once stays flagged on later passes.
                    if (currentCommercialDistribution.Equals("PS") || currentCommercialDistribution.Equals("N") || currentSituation.Equals("B") || currentSituation.Equals("S"))
                    {
                        list[i].tipoRojo = true;
                    }

                    // Either supply-problem date marks the row red, while supply observations
                    // alone do not.
                    if (list[i].Producto.problemasSuministroFechaInicio.HasValue || list[i].Producto.problemasSuministroFechaFin.HasValue)
                    {
                        list[i].tipoRojo = true;
                    }

                    // A non-empty faltasCismed value also marks the row red.
                    if (!string.IsNullOrEmpty(list[i].Producto.faltasCismed))
                    {
                        list[i].tipoRojo = true;
                    }

                }
                catch (Exception)
                {
                }
            }

            // The returned list is the same instance that was passed in, with its items changed.
            return list;
        }
        #endregion


    }
}
