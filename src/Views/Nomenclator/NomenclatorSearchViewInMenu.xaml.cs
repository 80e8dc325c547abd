/*
 * WPF search panel that lists catalogue products of one chosen category in a grid and marks rows
 * needing attention. The constructor fills the category selector and loads the product change
 * history into a static list shared by every instance. Picking a category or pressing Enter calls
 * ChargeProducts, which reloads products and price changes through the MySQL connection object,
 * maps them to table rows, and runs ProcessRules to fill the display columns and flags. It then
 * runs ApplyFilters to narrow the rows by the filter boxes and binds the result with a count
 * label. The cut-off dates are static, read once from NomenclatorBL and shared by all instances.
 */
using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.DTOs;
using CaldaVel.Models.Query;
using CaldaVel.Models.prod;
using PRODUCTOS = CaldaVel.Models.DTOs.PRODUCTOS;
using CATEGORIAS_PRODUCTOS = CaldaVel.Models.prod.CATEGORIAS_PRODUCTOS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Newtonsoft.Json;

namespace CaldaVel.Views.Nomenclator
{
    public partial class Search : UserControl
    {
        /// <summary>
        /// Business-layer instance whose mapper turns raw product rows into NomenclatorTableDTO
        /// rows for the grid.
        /// </summary>
        public NomenclatorBL nomenclatorBL = new NomenclatorBL();
        /// <summary>
        /// Data source for categories, products and price changes; every search asks it again, so
        /// each load reflects the database at that moment.
        /// </summary>
        public MySQLConnectionByQuery mySqlConnection = new MySQLConnectionByQuery();
        public static DateTime FECHA_CORTE_GRID = NomenclatorBL.Fecha_corte_Grid();
        /// <summary>
        /// Static, so it is computed once when the class is first used; the constructor passes it
        /// as the start date for the history it loads.
        /// </summary>
        public static DateTime FECHA_CORTE_GRID_X2 = NomenclatorBL.Fecha_corte_Grid_X2();
        /// <summary>
        /// Only history entries dated after this cut-off are read when ProcessRules works out a
        /// product's previous price.
        /// </summary>
        public static DateTime FECHA_CORTE_PENULTIMO_PRECIO = NomenclatorBL.Fecha_corte_Penultimo_Precio();
        /// <summary>
        /// Shared across every Search instance; each constructor replaces the whole list, so the
        /// newest instance's load is the one all instances see.
        /// </summary>
        public static List<HISTORIAL_CAMBIOS_PRODUCTOS> LIST_HISTORIAL_CAMBIOS_PRODUCTOs = new List<HISTORIAL_CAMBIOS_PRODUCTOS>();

        public Search()
        {
            // Controls must exist before InitializeComboBox adds items and writes to the labels.
            InitializeComponent();
            InitializeComboBox();
            // Loaded once per construction and not refreshed by later searches, so history added
            // after the control opens is not seen.
            LIST_HISTORIAL_CAMBIOS_PRODUCTOs = NomenclatorBL.GetList_HISTORIAL_CAMBIOS_PRODUCTOS(FECHA_CORTE_GRID_X2);
        }

        /// <summary>
        /// Runs the whole search: load, map, apply rules, filter, then show rows or a message. A
        /// failure anywhere in the loading or mapping lands in the catch, which leaves the grid's
        /// previous rows in place and shows a connection message instead of the count.
        /// </summary>
        private void ChargeProducts()
        {
            try
            {
                // Both null checks let this run safely if it is reached before the combo box
                // exists or before anything is selected; in that case nothing changes on screen.
                if (cbNomenclatorProductType != null && cbNomenclatorProductType.SelectedValue != null)
                {
                    var selected = cbNomenclatorProductType.SelectedValue.ToString();
                    // "Sin Seleccionar" is the placeholder item InitializeComboBox puts at index
                    // 0; with it selected the grid is cleared instead of searched.
                    if (selected != "Sin Seleccionar")
                    {
                        // All products are fetched and narrowed in memory by category, so each
                        // search costs a full product load.
                        var list_productos = mySqlConnection.ChargeProductos();
                        // Categories are matched by display name, because the combo box holds only
                        // names. Find returns null when no name matches, and then idCategoria
                        // falls back to 0, so only products stored with category 0 would remain.
                        var category = mySqlConnection.ChargeCategoriasProducto().Find(x => x.nombre.Equals(selected));
                        var idCategoria = category != null ? category.idCategoria : 0;
                        list_productos = list_productos.Where(x => x.idCategoria.Equals(idCategoria)).ToList();
                        // Price changes for every product are loaded; ProcessRules picks out each
                        // row's own changes by product code.
                        List<PRODUCTOS_CAMBIOS_PRECIO_mysql> List_productos_cambios_precio = mySqlConnection.ChargeProductosCambiosPrecio();

                        // The selected category name is passed so the mapper can shape rows for
                        // that category.
                        List<NomenclatorTableDTO> list = nomenclatorBL.mapperNomenclatorTable_ofSearch(list_productos, selected, null);
                        // Rules must run before filters: they fill colPrecioFacturacion, copy the
                        // category's own description fields into descripcionpf and
                        // descripcionprod, and write "NO INFORMADO" into empty fields, and
                        // ApplyFilters reads exactly those values.
                        list = ProcessRules(list, List_productos_cambios_precio, selected);
                        list = ApplyFilters(list);

                        if (list.Count != 0)
                        {
                            labelInfo.Visibility = Visibility.Hidden;
                            dgNomenclator.ItemsSource = list;
                            // Singular and plural wording; for example 12 rows show "Mostrando 12
                            // resultados." and 1 row shows "Mostrando 1 resultado."
                            if (list.Count != 1)
                            {
                                labelCount.Content = "Mostrando " + list.Count.ToString() + " resultados.";
                            }
                            else
                            {
                                labelCount.Content = "Mostrando 1 resultado.";
                            }
                            labelCount.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // An empty list clears the grid; with zero rows the count label still
                            // shows "Mostrando 0 resultados." next to the no-results message.
                            dgNomenclator.ItemsSource = new List<PRODUCTOS>();
                            labelInfo.Content = "*No hay resultados.";
                            labelInfo.Visibility = Visibility.Visible;
                            labelCount.Content = "Mostrando " + list.Count.ToString() + " resultados.";
                            labelCount.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Choosing the placeholder empties the grid and hides the count until a
                        // real category is picked.
                        dgNomenclator.ItemsSource = new List<PRODUCTOS>();
                        labelInfo.Content = "*Seleccione una Categoría de Producto.";
                        labelInfo.Visibility = Visibility.Visible;
                        labelCount.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception)
            {
                // The catch replaces only the label texts; it does not touch the grid's
                // ItemsSource.
                labelInfo.Content = "*Ha ocurrido un problema. Revise su conexión e intentelo más tarde.";
                labelInfo.Visibility = Visibility.Visible;
                labelCount.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Copies the change date, the price with VAT and the product code of each entry into the
        /// MySQL-side type. A null or empty input gives an empty list, never null.
        /// </summary>
        public List<PRODUCTOS_CAMBIOS_PRECIO_mysql> ParseTo_PRODUCTOS_CAMBIOS_PRECIO_mysql(List<PRODUCTOS_CAMBIOS_PRECIO> List_PRODUCTOS_CAMBIOS_PRECIOs)
        {
            List<PRODUCTOS_CAMBIOS_PRECIO_mysql> listFinal = new List<PRODUCTOS_CAMBIOS_PRECIO_mysql>();

            if (List_PRODUCTOS_CAMBIOS_PRECIOs != null && List_PRODUCTOS_CAMBIOS_PRECIOs.Count > 0)
            {
                foreach (PRODUCTOS_CAMBIOS_PRECIO pcp in List_PRODUCTOS_CAMBIOS_PRECIOs)
                {
                    PRODUCTOS_CAMBIOS_PRECIO_mysql pcp_mysql = new PRODUCTOS_CAMBIOS_PRECIO_mysql();
                    pcp_mysql.cambiosPrecioFechaCambio = pcp.cambiosPrecioFechaCambio;
                    pcp_mysql.cambiosPrecioPVPIva = pcp.cambiosPrecioPVPIva;
                    pcp_mysql.codProducto = pcp.codProducto;
                    listFinal.Add(pcp_mysql);
                }
            }

            return listFinal;
        }

        /// <summary>
        /// Each filled filter box narrows the list further, so all filled boxes must match (AND).
        /// Matching is a case-insensitive substring test done by upper-casing both sides; for
        /// example typing "ibu" keeps a row whose description is "IBUPROFENO 600".
        /// </summary>
        private List<NomenclatorTableDTO> ApplyFilters(List<NomenclatorTableDTO> list)
        {
            // The null check on each text box covers calls made before the control is built; an
            // empty box adds no condition.
            if (tbCodePF != null && !string.IsNullOrEmpty(tbCodePF.Text))
            {
                // No null check on the field here: ProcessRules has already replaced an empty
                // codpresfarma with "NO INFORMADO", and the same holds for descripcionpf, codesp
                // and descripcionprod below.
                list = list.Where(x => x.Producto.codpresfarma.ToUpper().Contains(tbCodePF.Text.ToUpper())).ToList();
            }

            if (tbDescriptionPF != null && !string.IsNullOrEmpty(tbDescriptionPF.Text))
            {
                list = list.Where(x => x.Producto.descripcionpf.ToUpper().Contains(tbDescriptionPF.Text.ToUpper())).ToList();
            }

            if (tbNationalCode != null && !string.IsNullOrEmpty(tbNationalCode.Text))
            {
                list = list.Where(x => x.Producto.codesp.ToUpper().Contains(tbNationalCode.Text.ToUpper())).ToList();
            }

            if (tbComercialName != null && !string.IsNullOrEmpty(tbComercialName.Text))
            {
                list = list.Where(x => x.Producto.descripcionprod.ToUpper().Contains(tbComercialName.Text.ToUpper())).ToList();
            }

            if (tbPrice != null && !string.IsNullOrEmpty(tbPrice.Text))
            {
                // Compares against the formatted price text, not a number, so "12," or "NO" both
                // match as substrings, and rows whose price is "NO INFORMADO" match a search for
                // "inf".
                list = list.Where(x => x.colPrecioFacturacion.ToUpper().Contains(tbPrice.Text.ToUpper())).ToList();
            }

            if (tbSituation != null && !string.IsNullOrEmpty(tbSituation.Text))
            {
                // situacion is never given a placeholder by ProcessRules, so it is null-checked
                // here; rows with no situation are dropped whenever this box has text.
                list = list.Where(x => x.Producto.situacion != null && x.Producto.situacion.ToUpper().Contains(tbSituation.Text.ToUpper())).ToList();
            }

            return list;
        }

        /// <summary>
        /// Adds the placeholder first and selects it, so the combo box always has a selection even
        /// if loading categories fails and only the placeholder remains.
        /// </summary>
        private void InitializeComboBox()
        {
            cbNomenclatorProductType.Items.Add("Sin Seleccionar");
            cbNomenclatorProductType.SelectedItem = cbNomenclatorProductType.Items[0];

            try
            {
                // Categories appear in the order of their orden field, not alphabetically.
                List<CATEGORIAS_PRODUCTOS> list_categorias = mySqlConnection.ChargeCategoriasProducto().OrderBy(x => x.orden).ToList();

                if (list_categorias.Count != 0)
                {
                    foreach (var category in list_categorias)
                    {
                        // Null entries, entries with id 0 and entries without a name are skipped,
                        // so every listed name can be looked up again by ChargeProducts.
                        if (category != null && category.idCategoria != 0 && !string.IsNullOrEmpty(category.nombre))
                        {
                            cbNomenclatorProductType.Items.Add(category.nombre);
                        }
                    }
                }
                else
                {
                    // A query that succeeds but returns no categories is reported to the user
                    // rather than thrown.
                    labelInfo.Content = "*No se han cargado elementos en el selector de categorías de producto.";
                    labelInfo.Visibility = Visibility.Visible;
                    labelCount.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception)
            {
                labelInfo.Content = "*No se han cargado elementos en el selector de categorías de producto. Revise su conexión e intentelo más tarde.";
                labelInfo.Visibility = Visibility.Visible;
                labelCount.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Loads the grid first, then reveals the grid and filter boxes, so the rows are in place
        /// when they appear.
        /// </summary>
        private void cbNomenclatorProductType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChargeProducts();
            initializeVisibility();
        }

        /// <summary>
        /// Reveals the grid and the filter boxes once a real category is chosen and moves the grid
        /// down to leave room for them. There is no branch that hides them again, so they stay
        /// visible after the placeholder is reselected.
        /// </summary>
        private void initializeVisibility()
        {
            if (cbNomenclatorProductType != null && cbNomenclatorProductType.SelectedValue.ToString() != "Sin Seleccionar")
            {
                infoSeleccioneUnaCategoria.Visibility = Visibility.Hidden;
                dgNomenclator.Margin = new Thickness(0, 38, 0, 0);
                dgNomenclator.Visibility = Visibility.Visible;
                tbCodePF.Visibility = Visibility.Visible;
                tbComercialName.Visibility = Visibility.Visible;
                tbDescriptionPF.Visibility = Visibility.Visible;
                tbNationalCode.Visibility = Visibility.Visible;
                tbPrice.Visibility = Visibility.Visible;
                tbSituation.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Enter in any control wired to this handler reruns the full search, reloading data from
        /// the database and applying the current filter text.
        /// </summary>
        private void KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ChargeProducts();
            }
        }

        /// <summary>
        /// Fills the display columns of each row, in place, according to the category name. It sets
        /// the price column, a multi-line info text, "NO INFORMADO" placeholders, the last and next
        /// price, a supply-problems text and the tipoNaranja and tipoRojo highlight flags. Each row
        /// has its own try/catch: a row that throws keeps whatever was set before the failure,
        /// stays in the list, and the loop goes on with the next row.
        /// </summary>
        private List<NomenclatorTableDTO> ProcessRules(List<NomenclatorTableDTO> list, List<PRODUCTOS_CAMBIOS_PRECIO_mysql> productosCambioPrecio, string selectedItem)
        {
            String noInformado = "NO INFORMADO";

            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    // Category names are compared as exact strings, including accents; a category
                    // with no matching case gets no price or info here, and both later become "NO
                    // INFORMADO".
                    switch (selectedItem)
                    {
                        case "Productos farmacéuticos":
                            // Pharmaceutical products take their price from preciofacturacion; a
                            // missing value shows "NO INFORMADO".
                            list[i].colPrecioFacturacion = list[i].Producto.preciofacturacion.HasValue ? list[i].Producto.preciofacturacion.Value.ToString() : noInformado;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                // Info lines are joined with a newline only between entries. For
                                // example descripcion2 "Caja 20" plus precioreferencia 3.5 gives
                                // "Descripción: Caja 20\nPrecio referencia: 3.5".
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }

                            if (list[i].Producto.precioreferencia.HasValue)
                            {
                                // Zero or negative reference prices are left out of the info text;
                                // only positive values are shown. The same holds for the other
                                // price lines below.
                                if (list[i].Producto.precioreferencia.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio referencia: " + list[i].Producto.precioreferencia.Value.ToString();
                                }
                            }

                            if (list[i].Producto.preciomenoroficial.HasValue)
                            {
                                if (list[i].Producto.preciomenoroficial.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor oficial: " + list[i].Producto.preciomenoroficial.Value.ToString();
                                }
                            }

                            if (list[i].Producto.preciomenorajustado.HasValue)
                            {
                                if (list[i].Producto.preciomenorajustado.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor ajustado: " + list[i].Producto.preciomenorajustado.Value.ToString();
                                }
                            }

                            if (list[i].Producto.preciobajo.HasValue)
                            {
                                if (list[i].Producto.preciobajo.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio más bajo: " + list[i].Producto.preciobajo.Value.ToString();
                                }
                            }

                            if (!string.IsNullOrEmpty(list[i].Producto.distribucioncomercial))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Distribución comercial: " + list[i].Producto.distribucioncomercial;
                            }

                            break;
                        case "Efectos y accesorios":
                            // These categories keep their descriptions in desc_pfarma and
                            // descripcion; copying them into descripcionpf and descripcionprod
                            // lets the grid and ApplyFilters read the same fields for every
                            // category.
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;

                            list[i].colPrecioFacturacion = list[i].Producto.preciofacturacion.HasValue ? list[i].Producto.preciofacturacion.Value.ToString() : noInformado;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }

                            if (list[i].Producto.preciomenoroficial.HasValue)
                            {
                                if (list[i].Producto.preciomenoroficial.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor oficial: " + list[i].Producto.preciomenoroficial.Value.ToString();
                                }
                            }

                            if (list[i].Producto.preciomenorajustado.HasValue)
                            {
                                if (list[i].Producto.preciomenorajustado.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio menor ajustado: " + list[i].Producto.preciomenorajustado.Value.ToString();
                                }
                            }

                            if (list[i].Producto.preciobajo.HasValue)
                            {
                                if (list[i].Producto.preciobajo.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio más bajo: " + list[i].Producto.preciobajo.Value.ToString();
                                }
                            }

                            if (!string.IsNullOrEmpty(list[i].Producto.distribucioncomercial))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Distribución comercial: " + list[i].Producto.distribucioncomercial;
                            }

                            break;
                        case "Dietas":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;

                            // Diets show preciomaximofinanciacion in the price column instead of
                            // preciofacturacion; Fórmulas magistrales, Disfunción eréctil and
                            // Tiras reactivas do the same.
                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : noInformado;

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

                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : noInformado;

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

                            // Only the presence of cantidadunitaria is checked, so a value of 0 is
                            // still listed, unlike the price lines.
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

                            // Hypoallergenic vaccines never show a price; the column is always "NO
                            // INFORMADO".
                            list[i].colPrecioFacturacion = noInformado;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }

                            break;
                        case "Disfunción eréctil":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;

                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : noInformado;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }

                            if (list[i].Producto.pvpiva.HasValue)
                            {
                                if (list[i].Producto.pvpiva.Value > 0)
                                {
                                    list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Precio + IVA: " + list[i].Producto.pvpiva.Value.ToString();
                                }
                            }

                            break;
                        case "Tiras reactivas":
                            list[i].Producto.descripcionpf = list[i].Producto.desc_pfarma;
                            list[i].Producto.descripcionprod = list[i].Producto.descripcion;

                            list[i].colPrecioFacturacion = list[i].Producto.preciomaximofinanciacion.HasValue ? list[i].Producto.preciomaximofinanciacion.Value.ToString() : noInformado;

                            if (!string.IsNullOrEmpty(list[i].Producto.descripcion2))
                            {
                                list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "Descripción: " + list[i].Producto.descripcion2;
                            }

                            break;
                    }

                    // Compared in lower case, so "Si", "SI" and "si" all add the "No sustituible"
                    // line.
                    if (!string.IsNullOrEmpty(list[i].Producto.noSustituible) && list[i].Producto.noSustituible.ToLower().Equals("si"))
                    {
                        list[i].colInfo += (string.IsNullOrEmpty(list[i].colInfo) ? "" : "\n") + "No sustituible";
                    }

                    // Placeholders make sure the grid cells and ApplyFilters never see null or
                    // empty text in these fields.
                    if (string.IsNullOrEmpty(list[i].Producto.codpresfarma))
                    {
                        list[i].Producto.codpresfarma = noInformado;
                    }

                    if (string.IsNullOrEmpty(list[i].Producto.codesp))
                    {
                        list[i].Producto.codesp = noInformado;
                    }

                    if (string.IsNullOrEmpty(list[i].Producto.descripcionpf))
                    {
                        list[i].Producto.descripcionpf = noInformado;
                    }

                    if (string.IsNullOrEmpty(list[i].Producto.descripcionprod))
                    {
                        list[i].Producto.descripcionprod = noInformado;
                    }

                    if (string.IsNullOrEmpty(list[i].colPrecioFacturacion))
                    {
                        list[i].colPrecioFacturacion = noInformado;
                    }

                    if (string.IsNullOrEmpty(list[i].colInfo))
                    {
                        list[i].colInfo = noInformado;
                    }

                    var today = DateTime.Now;
                    // First day of the current month, used when a product has no price date; on
                    // the 17th of a month it is the 1st of that month.
                    var defaultDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 01);

                    var colUltimaFechaCambio_dt = (list[i].Producto.fecha_preciofacturacion.HasValue ? list[i].Producto.fecha_preciofacturacion.Value : defaultDate);
                    // This date is shown as the last change date only for rows that have
                    // price-change records.
                    var colUltimaFechaCambio_txt = (colUltimaFechaCambio_dt).ToString("dd/MM/yyyy");

                    // The price the category shows in this column; the last price is compared
                    // with it.
                    var colPrecioFacturacion_txt = list[i].colPrecioFacturacion;
                    var colUltimoPrecio_txt = "";

                    var colPrecioNuevo_dt = defaultDate;
                    var colPrecioNuevo_txt = "";

                    var colFechaNuevoCambio_txt = "";

                    // Catalogue date of the current price, compared below with the newest recorded
                    // change to pick where the last price comes from.
                    var CatalogueDate_dt = (list[i].Producto.fecha_preciofacturacion.HasValue ? list[i].Producto.fecha_preciofacturacion.Value : defaultDate);

                    // Price changes are matched by the product's codesp against codProducto and
                    // sorted newest first, so index 0 is the latest change and index 1 the one
                    // before it.
                    List<PRODUCTOS_CAMBIOS_PRECIO_mysql> Cambios_precio_este_item = productosCambioPrecio.Where(x => x.codProducto.Equals(list[i].Producto.codesp)).OrderByDescending(x => x.cambiosPrecioFechaCambio).ToList();

                    if (Cambios_precio_este_item != null && Cambios_precio_este_item.Count > 0)
                    {
                        // If the latest change lies in the future, it is an announced new price:
                        // its price and date fill the new-price columns, and the change before it,
                        // if any, gives the last price. For example, with a change next month at
                        // 12.50 and an earlier one at 11.00, the new price is 12.50 and the last
                        // price 11.00.
                        if (today < Cambios_precio_este_item[0].cambiosPrecioFechaCambio)
                        {
                            colPrecioNuevo_txt = Cambios_precio_este_item[0].cambiosPrecioPVPIva.HasValue ? Cambios_precio_este_item[0].cambiosPrecioPVPIva.Value.ToString() : "";
                            colPrecioNuevo_dt = Cambios_precio_este_item[0].cambiosPrecioFechaCambio;
                            colFechaNuevoCambio_txt = colPrecioNuevo_dt.ToString("dd/MM/yyyy");

                            if (Cambios_precio_este_item.Count > 1)
                            {
                                colUltimoPrecio_txt = Cambios_precio_este_item[1].cambiosPrecioPVPIva.HasValue ? Cambios_precio_este_item[1].cambiosPrecioPVPIva.Value.ToString() : "";
                            }
                        }
                        else if (CatalogueDate_dt > Cambios_precio_este_item[0].cambiosPrecioFechaCambio)
                        {
                            colUltimoPrecio_txt = list[i].Producto.preciofacturacion.HasValue ? list[i].Producto.preciofacturacion.ToString() : "";
                        }
                        else
                        {
                            // Otherwise the latest change is already in effect, and its price
                            // becomes the last price.
                            colUltimoPrecio_txt = Cambios_precio_este_item[0].cambiosPrecioPVPIva.HasValue ? Cambios_precio_este_item[0].cambiosPrecioPVPIva.ToString() : "";
                        }

                        // History is only consulted for products that have at least one price
                        // change. Entries for the same code after the penultimate-price cut-off
                        // are taken newest first.
                        List<HISTORIAL_CAMBIOS_PRODUCTOS> LIST_HISTORIAL_CAMBIOS_PRODUCTOs_Item = LIST_HISTORIAL_CAMBIOS_PRODUCTOs.Where(x=>x.codesp.Equals(Cambios_precio_este_item[0].codProducto) && x.fecha > FECHA_CORTE_PENULTIMO_PRECIO).OrderByDescending(x=>x.fecha).ToList();

                        if (LIST_HISTORIAL_CAMBIOS_PRODUCTOs_Item.Count > 0)
                        {
                            Dictionary<string, NomenclatorBL.classJSON> result_general = new Dictionary<string, NomenclatorBL.classJSON>();
                            foreach (HISTORIAL_CAMBIOS_PRODUCTOS historial in LIST_HISTORIAL_CAMBIOS_PRODUCTOs_Item)
                            {
                                // Each history entry's cambios field is JSON holding a dictionary
                                // from field name to a classJSON with the change; a null or
                                // malformed value throws and skips the rest of this row.
                                Dictionary<string, NomenclatorBL.classJSON> result = JsonConvert.DeserializeObject<Dictionary<string, NomenclatorBL.classJSON>>(historial.cambios);
                                foreach(KeyValuePair<string, NomenclatorBL.classJSON> cambio in result)
                                {
                                    // Because entries are visited newest first and only the first
                                    // value per key is kept, the newest change of each field wins.
                                    if (!result_general.ContainsKey(cambio.Key))
                                    {
                                        result_general.Add(cambio.Key, cambio.Value);
                                    }
                                }
                            }

                            if (result_general != null && result_general.ContainsKey("preciofacturacion"))
                            {
                                // When the history records a change to preciofacturacion, its old
                                // value overrides the last price worked out above.
                                colUltimoPrecio_txt = result_general["preciofacturacion"].antiguo;
                            }
                        }

                        list[i].colPrecioFacturacion = colPrecioFacturacion_txt;
                        list[i].colUltimaFechaCambio = colUltimaFechaCambio_txt;

                        // Plain text comparison: the last price is shown only when its text
                        // differs from the current price text, so an unchanged price leaves the
                        // column blank.
                        if (colPrecioFacturacion_txt != colUltimoPrecio_txt)
                        {
                            list[i].colUltimoPrecio = colUltimoPrecio_txt;
                        }
                        else
                        {
                            list[i].colUltimoPrecio = "";
                        }

                        list[i].colPrecioNuevo = colPrecioNuevo_txt;
                        list[i].colFechaNuevoCambio = colFechaNuevoCambio_txt;

                        // Every product with at least one price-change record is flagged
                        // tipoNaranja, whether or not a price is shown.
                        list[i].tipoNaranja = true;
                    }

                    // Nulls become empty strings so the Equals checks below cannot throw.
                    string situacion = list[i].Producto.situacion != null ? list[i].Producto.situacion : "";
                    string distribucioncomercial = list[i].Producto.distribucioncomercial != null ? list[i].Producto.distribucioncomercial : "";

                    if (distribucioncomercial.Equals("PS") || distribucioncomercial.Equals("N") || situacion.Equals("B") || situacion.Equals("S"))
                    {
                        list[i].tipoRojo = true;
                    }

                    // Reset first, so this column always starts from an empty string before the
                    // supply-problem lines are built.
                    list[i].problemasSuministro = "";

                    if (list[i].Producto.problemasSuministroFechaInicio.HasValue || list[i].Producto.problemasSuministroFechaFin.HasValue || !string.IsNullOrEmpty(list[i].Producto.problemasSuministroObservaciones))
                    {
                        // Builds up to three lines, "Desde" with the start date, "Hasta" with the
                        // end date and then the observations, using the same
                        // newline-between-entries rule as the info text.
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (list[i].Producto.problemasSuministroFechaInicio.HasValue ? "Desde " + list[i].Producto.problemasSuministroFechaInicio.Value.ToString("dd/MM/yyyy") : "");
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (list[i].Producto.problemasSuministroFechaFin.HasValue ? "Hasta " + list[i].Producto.problemasSuministroFechaFin.Value.ToString("dd/MM/yyyy") : "");
                        list[i].problemasSuministro += (string.IsNullOrEmpty(list[i].problemasSuministro) ? "" : "\n") + (!string.IsNullOrEmpty(list[i].Producto.problemasSuministroObservaciones) ? list[i].Producto.problemasSuministroObservaciones.ToString() : "");
                    }

                    list[i].tipoRojo = false;

                    // A row is flagged red unless its situacion is "A" and its
                    // distribucioncomercial is "S". Four categories are exempt from this rule; for
                    // example a pharmaceutical product with situacion "A" and distribution "PS" is
                    // red, while the same values under Tiras reactivas are not.
                    if (!situacion.Equals("A") || !distribucioncomercial.Equals("S"))
                    {
                        if (
                            !selectedItem.Equals("Vacunas hipoalergénicas") &&
                            !selectedItem.Equals("Disfunción eréctil") &&
                            !selectedItem.Equals("Fórmulas magistrales") &&
                            !selectedItem.Equals("Tiras reactivas"))
                        {
                            list[i].tipoRojo = true;
                        }
                    }

                    // Any supply-problem start or end date marks the row red in every category,
                    // including those exempt above.
                    if (list[i].Producto.problemasSuministroFechaInicio.HasValue || list[i].Producto.problemasSuministroFechaFin.HasValue)
                    {
                        list[i].tipoRojo = true;
                    }

                    // Any text in faltasCismed also marks the row red, whatever the category.
                    if (!string.IsNullOrEmpty(list[i].Producto.faltasCismed))
                    {
                        list[i].tipoRojo = true;
                    }
                }
                catch (Exception)
                {
                }
            }

            // The same list object is returned; rows are changed in place and none are removed
            // here.
            return list;
        }
    }
}
