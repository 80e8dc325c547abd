/*
 * Builds the list of recently changed products shown in the nomenclator grid, and the desktop
 * toast that announces how many there are. Static lists act as caches shared by every instance.
 * The Charge_ methods fill the price-change, category and field-mapping caches, and
 * GetList_HISTORIAL_CAMBIOS_PRODUCTOS fills the change-history cache; these must be loaded before
 * the grid is built, because the parsing and translation steps read them.
 * GetNomenclatorTableDTO_Cambios drives the grid: it selects the changed products, converts them
 * to string DTOs, wraps them with their history and category details, then turns each stored JSON
 * change set into Spanish sentences. For the toast, Fecha_corte_Toast derives a cut-off from the
 * user's last notice, GetToastNotifications counts changes since then and shows the toast, and the
 * notice date is then stored for next time.
 */
using CaldaVel.DTO;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using Microsoft.Toolkit.Uwp.Notifications;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.IO.Compression;
using System.Data;

namespace CaldaVel.BL
{
    /// <summary>
    /// The instance methods keep no state of their own; everything they share lives in the static
    /// lists and dates below, so load order decides what every instance sees.
    /// </summary>
    public class NomenclatorBL
    {
        /// <summary>
        /// Rows pair a database column name (Nombre_campo) with user text (Descripcion_usuario);
        /// the rows with id 1, 2 and 22 also hold the sentence templates that CambioString_ES
        /// formats. Charge_LIST_COFAWIN_MAPEO_CAMPOs swaps in a new list, so any caller still
        /// holding the old reference keeps the old rows.
        /// </summary>
        public static List<C_COFAWIN_MAPEO_CAMPOS> LIST_COFAWIN_MAPEO_CAMPOs = new List<C_COFAWIN_MAPEO_CAMPOS>(); // Lista de mapeo

        /// <summary>
        /// Holds the newest non-empty history row per product since a cut-off. It is reassigned on
        /// every GetList_HISTORIAL_CAMBIOS_PRODUCTOS call, so GetProductos refreshes it as a side
        /// effect.
        /// </summary>
        public static List<HISTORIAL_CAMBIOS_PRODUCTOS> LIST_HISTORIAL_CAMBIOS_PRODUCTOs = new List<HISTORIAL_CAMBIOS_PRODUCTOS>();

        /// <summary>
        /// Used to turn idCategoria into a category name; that name then chooses the branch in
        /// RellenarMasInfo.
        /// </summary>
        public static List<CATEGORIAS_PRODUCTOS> LIST_CATEGORIAS_PRODUCTOs = new List<CATEGORIAS_PRODUCTOS>();

        /// <summary>
        /// Stays empty until Charge_LIST_PRODUCTOS_CAMBIOS_PRECIO runs. Until then, GetProductos,
        /// ParseProductoNormalToDTO and mapperNomenclatorTable_Cambios find no price changes.
        /// </summary>
        public static List<PRODUCTOS_CAMBIOS_PRECIO> LIST_PRODUCTOS_CAMBIOS_PRECIOs = new List<PRODUCTOS_CAMBIOS_PRECIO>();


        /// <summary>
        /// Static initialisers run once, when the type is first used, so this cut-off is fixed from
        /// DateTime.Now at that moment. For example, with a 7-day window it stays 7 days before
        /// that first use for the rest of the process.
        /// </summary>
        public static DateTime FECHA_CORTE_GRID = Fecha_corte_Grid();
        /// <summary>
        /// Twice the configured window: with 7 days it lies 14 days back. GetProductos uses it to
        /// choose which history rows count.
        /// </summary>
        public static DateTime FECHA_CORTE_GRID_X2 = Fecha_corte_Grid_X2();
        /// <summary>
        /// Same span as the X2 cut-off, but ParseProductoNormalToDTO uses it to limit the history
        /// rows it searches for a previous price.
        /// </summary>
        public static DateTime FECHA_CORTE_PENULTIMO_PRECIO = Fecha_corte_Penultimo_Precio();

        /// <summary>
        /// Wraps each product in a NomenclatorTableDTO, passing the same category and the whole
        /// history list to each one. It returns an empty list, never null, for null or empty input,
        /// and adds no category details.
        /// </summary>
        public List<CaldaVel.DTO.NomenclatorTableDTO> mapperNomenclatorTable_ofSearch(List<CaldaVel.Models.DTOs.PRODUCTOS> list, string categoria, List<CaldaVel.Models.prod.HISTORIAL_CAMBIOS_PRODUCTOS> historialCambios = null)
        {
            List<CaldaVel.DTO.NomenclatorTableDTO> listProductosDTO = new List<CaldaVel.DTO.NomenclatorTableDTO>();
            if (list != null && list.Count > 0)
            {
                foreach (CaldaVel.Models.DTOs.PRODUCTOS item in list)
                {
                    listProductosDTO.Add(new CaldaVel.DTO.NomenclatorTableDTO(item, categoria, historialCambios));
                }

                return listProductosDTO;
            }

            return listProductosDTO;
        }


        /// <summary>
        /// For each product, it narrows the history and the cached price changes to that product's
        /// codesp, builds the DTO, then appends category details. An exception ends the loop, and
        /// the DTOs built up to that point are returned.
        /// </summary>
        public List<CaldaVel.DTO.NomenclatorTableDTO> mapperNomenclatorTable_Cambios(List<CaldaVel.Models.DTOs.PRODUCTOS> list, string categoria, List<CaldaVel.Models.prod.HISTORIAL_CAMBIOS_PRODUCTOS> historialCambios = null)
        {
            var listProductosDTO = new List<CaldaVel.DTO.NomenclatorTableDTO>();
            try
            {
                if (list != null && list.Count > 0)
                {
                    foreach (CaldaVel.Models.DTOs.PRODUCTOS item in list)
                    {
                        // historialCambios is read here without a null check, so callers must pass
                        // a list; GetNomenclatorTableDTO_Cambios passes the cached history.
                        var historialCambiosProducto = historialCambios.Where(x => x.codesp.Equals(item.codesp)).ToList();
                        // Newest price change first; the DTO constructor receives them in that
                        // order.
                        var listCambiosPrecio = LIST_PRODUCTOS_CAMBIOS_PRECIOs.Where(x => x.codProducto.Equals(item.codesp)).OrderByDescending(x => x.cambiosPrecioFechaCambio).ToList();
                        CaldaVel.DTO.NomenclatorTableDTO productoDTO = new CaldaVel.DTO.NomenclatorTableDTO(item, categoria, historialCambiosProducto, listCambiosPrecio);


                        // Must come after construction, because it reads
                        // item.Producto.categoriaProductoName and appends to the DTO's colInfo.
                        RellenarMasInfo(productoDTO);
                        listProductosDTO.Add(productoDTO);
                    }

                }

                return listProductosDTO;
            }
            catch (Exception)
            {
            }

            return listProductosDTO;
        }



        /// <summary>
        /// Runs the whole grid pipeline. The price-change and mapping caches must already be
        /// loaded; the history cache is reloaded along the way.
        /// </summary>
        public List<CaldaVel.DTO.NomenclatorTableDTO> GetNomenclatorTableDTO_Cambios()
        {

            // Through GetProductos, this reloads LIST_HISTORIAL_CAMBIOS_PRODUCTOs, so the next
            // statement hands the mapper the history that matches these products.
            List<CaldaVel.Models.DTOs.PRODUCTOS> productos = ListProductosDTO();

            List<CaldaVel.DTO.NomenclatorTableDTO> productosDTO = mapperNomenclatorTable_Cambios(productos, "", LIST_HISTORIAL_CAMBIOS_PRODUCTOs);

            // translate cambios from database to human language
            TranslatorJSON(productosDTO);



            // TranslatorJSON rewrote each cambio in place; the rows are then sorted newest change
            // first.
            return productosDTO.OrderByDescending(x => x.fechaCambio).ToList();

        }




        /// <summary>
        /// Loads every price change without a date filter and returns it without touching the
        /// static cache.
        /// </summary>
        public List<PRODUCTOS_CAMBIOS_PRECIO> GetProductosCambioPrecio()
        {
            using (var context = new syvodex_web_prodEntities())
            {
                return context.PRODUCTOS_CAMBIOS_PRECIO.ToList();
            }
        }

        /// <summary>
        /// Builds a new list rather than clearing the old one.
        /// </summary>
        public static void Charge_LIST_COFAWIN_MAPEO_CAMPOs()
        {
            using (var context = new syvodex_web_prodEntities())
            {
                LIST_COFAWIN_MAPEO_CAMPOs = new List<C_COFAWIN_MAPEO_CAMPOS>();
                LIST_COFAWIN_MAPEO_CAMPOs.AddRange(context.C_COFAWIN_MAPEO_CAMPOS.ToList());
            }
        }


        /// <summary>
        /// Must run before ParseProductoNormalToDTO; otherwise every product gets the "No hay
        /// categoria" name and RellenarMasInfo matches no category.
        /// </summary>
        public static void Charge_LIST_CATEGORIAS_PRODUCTOS()
        {
            using (var context = new syvodex_web_prodEntities())
            {
                LIST_CATEGORIAS_PRODUCTOs = new List<CATEGORIAS_PRODUCTOS>();
                LIST_CATEGORIAS_PRODUCTOs.AddRange(context.CATEGORIAS_PRODUCTOS.ToList());
            }
        }

        /// <summary>
        /// The toast appears only when the count is above zero, but the notice date is recorded in
        /// both cases. As a result, the next cut-off from Fecha_corte_Toast moves forward even when
        /// no toast was shown.
        /// </summary>
        public static void GetToastNotifications(DateTime fechaCorte)
        {
            int numCambios = GetListCambiosProductos_Toast(fechaCorte);
            // For example, with 5 changes the text reads "5 cambios en Nomenclator recientes.
            // Contando desde el " followed by the cut-off in dd/MM/yyyy form.
            string msg = numCambios.ToString() + " cambios en Nomenclator recientes. Contando desde el " + fechaCorte.ToString("dd/MM/yyyy");

            if (numCambios > 0)
            {
                // The two arguments travel with the toast and are handed back to the app if the
                // user activates it.
                new ToastContentBuilder()
                    .AddArgument("action", "viewConversation")
                    .AddArgument("conversationId", 9813)
                    .AddText("CAMBIOS NOMENCLATOR")
                    .AddText(msg)
                    .Show();
            }

            // Se ha mostrado la notificación, se guarda la fecha para la próxima vez. Del último inicio.
            Register_ToastDate_Announced();
        }


        // Register ToastDate User.
        private static void Register_ToastDate_Announced()
        {
            // Keeps one row per colegiado, keyed by the logged user's idContactoNavision as text.
            // An existing row gets the current time; otherwise a new row is inserted with it.
            using (var context = new syvodex_web_prodEntities())
            {
                string colegiado = Tools.GetLoggedUser().idContactoNavision.ToString();
                C_COFAWIN_TOASTS_USER_DATE toasts_user_date = context.C_COFAWIN_TOASTS_USER_DATE.Where(x => x.colegiado.Equals(colegiado)).FirstOrDefault();

                if (toasts_user_date != null)
                {
                    toasts_user_date.fecha_ultimo_aviso = DateTime.Now;
                    // Marks the whole row as modified, so SaveChanges writes it back.
                    context.Entry(toasts_user_date).State = System.Data.Entity.EntityState.Modified;

                }
                else
                {
                    toasts_user_date = new C_COFAWIN_TOASTS_USER_DATE();
                    toasts_user_date.colegiado = colegiado;
                    toasts_user_date.fecha_ultimo_aviso = DateTime.Now;

                    context.C_COFAWIN_TOASTS_USER_DATE.Add(toasts_user_date);
                }

                context.SaveChanges();
            }
        }


        /// <summary>
        /// Counts products whose newest history row (the highest id per codesp) is strictly later
        /// than fechaCorte. Unlike GetList_HISTORIAL_CAMBIOS_PRODUCTOS, it keeps rows with empty
        /// change text and picks by id rather than by fecha, so its number can differ from the
        /// grid's. For example, a product with rows id 10 dated yesterday and id 12 dated last
        /// month is not counted.
        /// </summary>
        public static int GetListCambiosProductos_Toast(DateTime fechaCorte)
        {

            int resI = 0;
            using (var context = new syvodex_web_prodEntities())
            {
                var sql = "SELECT COUNT(*)";
                sql += " FROM HISTORIAL_CAMBIOS_PRODUCTOS";
                sql += " WHERE fecha > @fechaCorte";
                sql += " and Id IN(SELECT MAX(id) FROM HISTORIAL_CAMBIOS_PRODUCTOS GROUP BY codesp)";

                // COUNT(*) always yields one row, so the result is 0 when nothing matches.
                resI = context.Database.SqlQuery<int>(sql, new MySqlParameter("@fechaCorte", fechaCorte)).FirstOrDefault();

            }

            return resI;
        }


        /// <summary>
        /// Returns the newest qualifying row per product and also stores it in the static cache. If
        /// two rows of a product share that newest fecha, both are returned.
        /// </summary>
        public static List<HISTORIAL_CAMBIOS_PRODUCTOS> GetList_HISTORIAL_CAMBIOS_PRODUCTOS(DateTime fechaCorte)
        {
            // Reset before the query, so a failing query leaves the cache empty rather than stale.
            LIST_HISTORIAL_CAMBIOS_PRODUCTOs = new List<HISTORIAL_CAMBIOS_PRODUCTOS>();
            using (var context = new syvodex_web_prodEntities())
            {
                var sql = "SELECT * ";
                sql += " FROM HISTORIAL_CAMBIOS_PRODUCTOS";
                sql += " WHERE (codesp, fecha) IN";
                sql += "(";
                sql += "SELECT codesp, MAX(fecha)";
                sql += " FROM HISTORIAL_CAMBIOS_PRODUCTOS";
                // Rows whose cambios text is two characters or shorter, such as an empty JSON
                // object, are left out. Grouping by codesp leaves the newest row of each product.
                sql += " WHERE LENGTH(cambios) > 2 AND fecha >= @fechaCorte";
                sql += " GROUP BY codesp";
                sql += ")";

                // Raw SQL results are mapped onto the entity's properties by column name.
                LIST_HISTORIAL_CAMBIOS_PRODUCTOs = context.Database.SqlQuery<HISTORIAL_CAMBIOS_PRODUCTOS>(sql, new MySqlParameter("@fechaCorte", fechaCorte)).ToList();

            }

            return LIST_HISTORIAL_CAMBIOS_PRODUCTOs;
        }

        /// <summary>
        /// Goes back to the user's last notice, but never further than the configured maximum. A
        /// user with no stored row falls back to Tools.GetDaysChangesNomenclator days back.
        /// </summary>
        public static DateTime Fecha_corte_Toast()
        {
            DateTime fechaResult = new DateTime();
            string colegiado = Tools.GetLoggedUser().idContactoNavision.ToString();

            using (var context = new syvodex_web_prodEntities())
            {
                C_COFAWIN_TOASTS_USER_DATE toastUser = context.C_COFAWIN_TOASTS_USER_DATE.Where(x => x.colegiado == colegiado).FirstOrDefault();

                if (toastUser != null)
                {
                    // Rows written by Register_ToastDate_Announced always carry a date; a row with
                    // a null date would make .Value throw InvalidOperationException.
                    DateTime fechaUltimoAviso = toastUser.fecha_ultimo_aviso.Value;

                    C_COFAWIN_VARS varGeneral = context.C_COFAWIN_VARS.Where(x => x.id == 1).FirstOrDefault();
                    // When the C_COFAWIN_VARS row with id 1 or its day count is missing, the maximum
                    // falls back to 3 days.
                    int maxNomenclatorDias = varGeneral != null && varGeneral.Nomenclator_Dias_Notificaciones.HasValue ? varGeneral.Nomenclator_Dias_Notificaciones.Value : 3;

                    // For example, with a last notice 5 days ago and a maximum of 3, the cut-off
                    // is now minus 3 days. With a notice 1.5 days ago, the cut-off is now minus
                    // 1.5 days.
                    double numDias = (DateTime.Now - fechaUltimoAviso).TotalDays;
                    if (numDias > maxNomenclatorDias)
                    {
                        fechaResult = DateTime.Now.AddDays(-maxNomenclatorDias);
                    }
                    else
                    {
                        // Now minus the elapsed days gives back, in effect, the moment of the last
                        // notice.
                        fechaResult = DateTime.Now.AddDays(-numDias);
                    }



                }
                else
                {
                    fechaResult = DateTime.Now.AddDays(-Tools.GetDaysChangesNomenclator());
                }

            }
            return fechaResult;
        }

        // Fecha de corte para mostrar los cambios del grid
        public static DateTime Fecha_corte_Grid()
        {
            // Its only caller shown is the FECHA_CORTE_GRID initialiser, so the result is fixed at
            // type initialisation.
            DateTime fechaResult = new DateTime();
            using (var context = new syvodex_web_prodEntities())
            {
                fechaResult = DateTime.Now.AddDays(-Tools.GetDaysChangesNomenclator());
            }
            return fechaResult;
        }

        // Fecha de corte para mostrar los cambios del grid
        public static DateTime Fecha_corte_Grid_X2()
        {
            DateTime fechaResult = new DateTime();
            using (var context = new syvodex_web_prodEntities())
            {
                // Doubles the configured day count: 7 days gives a cut-off 14 days back.
                fechaResult = DateTime.Now.AddDays(-Tools.GetDaysChangesNomenclator() * 2);
            }
            return fechaResult;
        }

        public static DateTime Fecha_corte_Penultimo_Precio()
        {
            DateTime fechaResult = new DateTime();
            using (var context = new syvodex_web_prodEntities())
            {
                // Same span as Fecha_corte_Grid_X2, but evaluated on each call.
                // Charge_LIST_PRODUCTOS_CAMBIOS_PRECIO calls it directly, so its window is
                // relative to load time, while FECHA_CORTE_PENULTIMO_PRECIO is fixed at startup.
                fechaResult = DateTime.Now.AddDays(-Tools.GetDaysChangesNomenclator() * 2);
            }
            return fechaResult;
        }

        /// <summary>
        /// Selects the products that have either a history row since the X2 cut-off or a cached
        /// price change. It loads the whole PRODUCTOS table and filters in memory.
        /// </summary>
        public static List<PRODUCTOS> GetProductos()
        {

            DateTime fechaCorte = FECHA_CORTE_GRID_X2;

            List<CaldaVel.Models.prod.PRODUCTOS> productos;

            List<HISTORIAL_CAMBIOS_PRODUCTOS> historialCambios = GetList_HISTORIAL_CAMBIOS_PRODUCTOS(fechaCorte);

            // Se tienen que añadir además los cambios de precio
            List<string> ListCodesProduct = new List<string>();
            // Reloads LIST_HISTORIAL_CAMBIOS_PRODUCTOs as a side effect of building the code list.
            ListCodesProduct.AddRange(historialCambios.Select(x => x.codesp).ToList());
            ListCodesProduct.AddRange(LIST_PRODUCTOS_CAMBIOS_PRECIOs.Select(x => x.codProducto).ToList());

            using (var context = new syvodex_web_prodEntities())
            {

                productos = context.PRODUCTOS.ToList();
            }

            // A product listed in both sources still appears once, because the filter walks the
            // products and only tests membership in the code list.
            return productos.Where(x => ListCodesProduct.Contains(x.codesp)).ToList();
        }


        /// <summary>
        /// Copies an entity into the string-based DTO. Each description pair falls back on its
        /// partner when null, and price-change fields are filled from the two caches. The whole
        /// body runs in a try, so an exception returns a partly filled DTO.
        /// </summary>
        public CaldaVel.Models.DTOs.PRODUCTOS ParseProductoNormalToDTO(PRODUCTOS producto)
        {
            CaldaVel.Models.DTOs.PRODUCTOS res = new CaldaVel.Models.DTOs.PRODUCTOS();

            try
            {
                res.aportacion = producto.aportacion?.ToString();
                res.caducidadendias = producto.caducidadendias?.ToString();
                res.cambiosPrecioFechaCambio = producto.cambiosPrecioFechaCambio;
                res.cambiosPrecioPVPIva = producto.cambiosPrecioPVPIva;
                res.cantidadunitaria = producto.cantidadunitaria;
                // Resolves the name from the category cache; a missing id gives "No hay
                // categoria".
                res.categoriaProductoName = LIST_CATEGORIAS_PRODUCTOs.Where(x => x.idCategoria == producto.idCategoria).FirstOrDefault() != null ? LIST_CATEGORIAS_PRODUCTOs.Where(x => x.idCategoria == producto.idCategoria).FirstOrDefault().nombre : "No hay categoria";
                res.codesp = producto.codesp?.ToString();
                res.codpresfarma = producto.codpresfarma?.ToString();

                // descripcion and descripcionprod each fall back on the other, so both are filled
                // when either exists.
                if (producto.descripcion != null)
                {
                    res.descripcion = producto.descripcion?.ToString();
                }
                else
                {
                    res.descripcion = producto.descripcionprod?.ToString();
                }

                res.descripcion2 = producto.descripcion2?.ToString();

                if (producto.descripcionprod != null)
                {
                    res.descripcionprod = producto.descripcionprod?.ToString();
                }
                else
                {
                    res.descripcionprod = producto.descripcion?.ToString();
                }

                // pfcheck is "si" only when the source has its own descripcionpf; a value taken
                // from desc_pfarma leaves it empty.
                if (producto.descripcionpf != null)
                {
                    res.descripcionpf = producto.descripcionpf?.ToString();
                    res.pfcheck = "si";
                }
                else
                {
                    res.descripcionpf = producto.desc_pfarma?.ToString();
                    res.pfcheck = "";
                }

                if (producto.desc_pfarma != null)
                {
                    res.desc_pfarma = producto.desc_pfarma?.ToString();
                }
                else
                {
                    res.desc_pfarma = producto.descripcionpf?.ToString();
                }

                res.distribucioncomercial = producto.distribucioncomercial?.ToString();
                res.excipiente = producto.excipiente?.ToString();
                res.faltasCismed = producto.faltasCismed?.ToString();
                res.financiacion = producto.financiacion?.ToString();
                res.formafarmaceutica = producto.formafarmaceutica?.ToString();
                res.idCategoria = producto.idCategoria;
                res.idProducto = producto.idProducto;
                res.materiaprima = producto.materiaprima?.ToString();
                res.nombre = producto.nombre?.ToString();
                res.noSustituible = producto.noSustituible?.ToString();
                res.preciobajo = producto.preciobajo;
                res.preciofacturacion = producto.preciofacturacion;
                res.fecha_preciofacturacion = producto.fecha_preciofacturacion;
                res.preciomaximofinanciacion = producto.preciomaximofinanciacion;
                res.preciomenorajustado = producto.preciomenorajustado;
                res.preciomenoroficial = producto.preciomenoroficial;
                res.precioreferencia = producto.precioreferencia;
                res.problemasSuministroFechaFin = producto.problemasSuministroFechaFin;
                res.problemasSuministroFechaInicio = producto.problemasSuministroFechaInicio;
                // With both dates set, the text becomes "Desde dd/MM/yyyy", a newline, "Hasta
                // dd/MM/yyyy", a newline, then the observations. A missing date drops its line.
                String fechaInicio = producto.problemasSuministroFechaInicio.HasValue ? "Desde " + producto.problemasSuministroFechaInicio.Value.ToString("dd/MM/yyyy") + "\n" : "";
                String fechaFin = producto.problemasSuministroFechaFin.HasValue ? "Hasta " + producto.problemasSuministroFechaFin.Value.ToString("dd/MM/yyyy") + "\n" : "";
                res.problemasSuministroObservaciones = fechaInicio + fechaFin + producto.problemasSuministroObservaciones;

                res.pvpiva = producto.pvpiva;
                res.situacion = producto.situacion?.ToString();
                res.unidadcantidad = producto.unidadcantidad;
                res.viaadministracion = producto.viaadministracion?.ToString();
                res.visado = producto.visado?.ToString();


                // Defaults to empty strings, so products without price changes show blanks; a
                // change with no PVP gives null instead.
                res.precioNuevo = string.Empty;  // Precio Nuevo
                res.fechaNuevoCambioPrecio = string.Empty; // Fecha Nuevo Precio
                res.precioAnterior = string.Empty; // Precio Anterior
                res.fechaPenultimoCambioPrecio = string.Empty; // Fecha Anterior Precio

                // Matches on codesp as text, newest change first.
                var listCambiosPrecio = LIST_PRODUCTOS_CAMBIOS_PRECIOs.Where(x => x.codProducto.Equals(producto.codesp.ToString())).OrderByDescending(x => x.cambiosPrecioFechaCambio).ToList();

                //Se muestra el último precio anterior y cuándo está programado uno nuevo
                if (listCambiosPrecio.Count > 0)
                {
                    // For example, with changes dated in 5 days (12.50) and 10 days ago (11.00),
                    // the new price is 12.50 with its date. With changes 2 days ago (12.50) and 30
                    // days ago (11.00), the recent date fills fechaPenultimoCambioPrecio and 11.00
                    // becomes precioAnterior.
                    if (listCambiosPrecio[0].cambiosPrecioFechaCambio > DateTime.Now) // Fecha posterior a ahora
                    {
                        res.precioNuevo = listCambiosPrecio[0].cambiosPrecioPVPIva.HasValue ? listCambiosPrecio[0].cambiosPrecioPVPIva.Value.ToString() : null;
                        res.fechaNuevoCambioPrecio = listCambiosPrecio[0].cambiosPrecioFechaCambio.ToString();
                    }
                    else
                    {
                        res.fechaPenultimoCambioPrecio = listCambiosPrecio[0].cambiosPrecioFechaCambio.ToString();

                        if (listCambiosPrecio.Count > 1)
                        {
                            res.precioAnterior = listCambiosPrecio[1].cambiosPrecioPVPIva.HasValue ? listCambiosPrecio[1].cambiosPrecioPVPIva.Value.ToString() : null;
                        }
                    }
                }


                // Se coloca el precio anterior. El primero a menos dias que la fecha de corte proporcionada.

                DateTime fecha_corte_precio_anterior = FECHA_CORTE_PENULTIMO_PRECIO;
                // This history lookup runs after the price-change cache, so when the newest row
                // records a preciofacturacion change, its old value overrides the precioAnterior
                // set above.
                List<HISTORIAL_CAMBIOS_PRODUCTOS> cambiosPrecios = LIST_HISTORIAL_CAMBIOS_PRODUCTOs.Where(x => x.codesp.Equals(producto.codesp) && (x.fecha > fecha_corte_precio_anterior)).OrderByDescending(x => x.fecha).ToList();

                if (cambiosPrecios.Count > 0)
                {
                    // The stored text is a JSON object keyed by column name, each value holding
                    // "nuevo" and "antiguo". Unparseable text throws, and the catch returns the
                    // DTO without masInfo set.
                    var cambios = JsonConvert.DeserializeObject<Dictionary<string, classJSON>>(cambiosPrecios[0].cambios);

                    if (cambios != null && cambios.ContainsKey("preciofacturacion"))
                    {
                        res.precioAnterior = cambios["preciofacturacion"].antiguo;
                    }

                }

                res.faltasCismed = producto.faltasCismed;
                res.masInfo = string.Empty;
            }
            catch (Exception)
            {
            }

            return res;
        }


        // Info Cambio - Rellenar información extra dependiendo de la categoria
        public void RellenarMasInfo(CaldaVel.DTO.NomenclatorTableDTO item)
        {

            // Matches the exact category name, accents included. Any other name, "No hay
            // categoria" among them, leaves the item unchanged. Each case appends "Label: value"
            // lines to colInfo and adds a newline only once colInfo has text. For example,
            // descripcion2 "X" and precioreferencia 3.5 give "Descripción: X", a newline, then
            // "Precio referencia: 3.5".
            switch (item.Producto.categoriaProductoName)
            {
                case "Productos farmacéuticos":

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }
                    // Prices are shown only when present and above zero, so a 0 price is omitted.
                    if (item.Producto.precioreferencia.HasValue)
                    {
                        if (item.Producto.precioreferencia.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio referencia: " + item.Producto.precioreferencia.Value.ToString();
                        }
                    }

                    if (item.Producto.preciomenoroficial.HasValue)
                    {
                        if (item.Producto.preciomenoroficial.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio menor oficial: " + item.Producto.preciomenoroficial.Value.ToString();
                        }

                    }
                    if (item.Producto.preciomenorajustado.HasValue)
                    {
                        if (item.Producto.preciomenorajustado.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio menor ajustado: " + item.Producto.preciomenorajustado.Value.ToString();
                        }

                    }
                    if (item.Producto.preciobajo.HasValue)
                    {
                        if (item.Producto.preciobajo.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio más bajo: " + item.Producto.preciobajo.Value.ToString();
                        }

                    }

                    if (!string.IsNullOrEmpty(item.Producto.distribucioncomercial))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Distribución comercial: " + item.Producto.distribucioncomercial;
                    }


                    break;
                case "Efectos y accesorios":
                    // Outside pharmaceuticals, the two display descriptions are overwritten. After
                    // the fallbacks in ParseProductoNormalToDTO, descripcionpf ends up as
                    // desc_pfarma, or as the original descripcionpf when desc_pfarma was null.
                    // pfcheck is untouched.
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }

                    if (item.Producto.preciomenoroficial.HasValue)
                    {
                        if (item.Producto.preciomenoroficial.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio menor oficial: " + item.Producto.preciomenoroficial.Value.ToString();
                        }

                    }
                    if (item.Producto.preciomenorajustado.HasValue)
                    {
                        if (item.Producto.preciomenorajustado.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio menor ajustado: " + item.Producto.preciomenorajustado.Value.ToString();
                        }

                    }

                    if (item.Producto.preciobajo.HasValue)
                    {
                        if (item.Producto.preciobajo.Value > decimal.Zero)
                        {
                            item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio más bajo: " + item.Producto.preciobajo.Value.ToString();
                        }

                    }

                    if (!string.IsNullOrEmpty(item.Producto.distribucioncomercial))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Distribución comercial: " + item.Producto.distribucioncomercial;
                    }

                    break;
                case "Dietas":
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.distribucioncomercial))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Distribución comercial: " + item.Producto.distribucioncomercial;
                    }

                    break;
                // Unlike the price fields, cantidadunitaria is shown whenever it has a value, zero
                // included.
                case "Fórmulas magistrales":
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.financiacion))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Financiación: " + item.Producto.financiacion;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.aportacion))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Aportación: " + item.Producto.aportacion;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.visado))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Visado: " + item.Producto.visado;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.caducidadendias))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Caducidad en días: " + item.Producto.caducidadendias;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.formafarmaceutica))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Forma farmacéutica: " + item.Producto.formafarmaceutica;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.viaadministracion))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Vía Administración: " + item.Producto.viaadministracion;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.materiaprima))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Materia prima: " + item.Producto.materiaprima;
                    }

                    if (!string.IsNullOrEmpty(item.Producto.excipiente))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Excipiente: " + item.Producto.excipiente;
                    }

                    if (item.Producto.cantidadunitaria.HasValue)
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Cantidad unitaria: " + item.Producto.cantidadunitaria.Value.ToString();
                    }

                    if (!string.IsNullOrEmpty(item.Producto.unidadcantidad))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Unidad cantidad: " + item.Producto.unidadcantidad;
                    }

                    break;
                case "Vacunas hipoalergénicas":
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }
                    break;
                case "Disfunción eréctil":
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }

                    // The price with VAT is added only when present and positive.
                    if (item.Producto.pvpiva.HasValue && item.Producto.pvpiva.Value > decimal.Zero)
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Precio + IVA: " + item.Producto.pvpiva.Value.ToString();
                    }

                    break;

                case "Tiras reactivas":
                    item.Producto.descripcionpf = item.Producto.desc_pfarma;
                    item.Producto.descripcionprod = item.Producto.descripcion;

                    if (!String.IsNullOrEmpty(item.Producto.descripcion2))
                    {
                        item.colInfo = item.colInfo + (string.IsNullOrEmpty(item.colInfo) ? "" : "\n") + "Descripción: " + item.Producto.descripcion2;
                    }


                    break;
            }
        }

        public List<CaldaVel.Models.DTOs.PRODUCTOS> ListProductosDTO()
        {
            // Also refreshes the history cache, through GetProductos.
            List<PRODUCTOS> productos = GetProductos();
            List<CaldaVel.Models.DTOs.PRODUCTOS> DTOList = new List<CaldaVel.Models.DTOs.PRODUCTOS>();

            try
            {
                foreach (PRODUCTOS item in productos)
                {
                    // ParseProductoNormalToDTO catches its own exceptions, so the catch below only
                    // stops the loop on a failure outside it.
                    CaldaVel.Models.DTOs.PRODUCTOS producto = ParseProductoNormalToDTO(item);


                    DTOList.Add(producto);
                }
            }
            catch (Exception)
            {
            }


            return DTOList;
        }


        // translate cambios from database to human language
        public string CambioString_ES(classJSON_y_Producto classJSON_y_producto)
        {
            // For a new product, the text comes from mapping row id 2, or the fallback. Otherwise
            // each JSON entry becomes one sentence: the field's user description, or its lowercase
            // key when unmapped, is formatted into the row id 1 template with the new value, or
            // into the row id 22 template when the value was cleared. For example, with no mapping
            // rows, {"visado":{"nuevo":"S"},"pvpiva":{"nuevo":""}} gives "ha cambiado de visado a
            // S", a newline, then "Ya no hay pvpiva".
            var stringsAndClassJSON = classJSON_y_producto.string_y_classJSON;
            String res = String.Empty;
            string campo = String.Empty;
            int i = 0;
            try
            {

                if (classJSON_y_producto.nomenclatorTableDTO.esNuevo )
                {
                    res = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 2).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 2).FirstOrDefault().Descripcion_usuario : "Es un producto nuevo";
                }
                else
                {
                    foreach (KeyValuePair<string, classJSON> kvp in stringsAndClassJSON)
                    {
                        // Lower-casing does not affect the lookup below, which already ignores
                        // case; it only decides the text shown when no mapping exists.
                        campo = kvp.Key.ToLower();

                        string textoBaseCambio;
                        string descripcionCampo = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => string.Equals(x.Nombre_campo, campo, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => string.Equals(x.Nombre_campo, campo, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault().Descripcion_usuario : campo;

                        // Every entry after the first is put on its own line. A cleared value (an
                        // empty or null "nuevo") uses the "no longer" text, which takes only the field
                        // name.
                        if (i > 0)
                        {
                            if (!string.IsNullOrEmpty(kvp.Value.nuevo))
                            {
                                textoBaseCambio = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 1).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 1).FirstOrDefault().Descripcion_usuario : "ha cambiado de {0} a {1}";
                                res += System.Environment.NewLine + string.Format(textoBaseCambio, descripcionCampo, kvp.Value.nuevo);
                            }
                            else
                            {
                                textoBaseCambio = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 22).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 22).FirstOrDefault().Descripcion_usuario : "Ya no hay {0}";
                                res += System.Environment.NewLine + string.Format(textoBaseCambio, descripcionCampo);
                            }

                        }
                        else
                        {

                            // A cleared first entry also starts the text with a newline, unlike a
                            // changed first entry.
                            if (string.IsNullOrEmpty(kvp.Value.nuevo))
                            {
                                textoBaseCambio = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 22).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 22).FirstOrDefault().Descripcion_usuario : "Ya no hay {0}";
                                res = System.Environment.NewLine + string.Format(textoBaseCambio, descripcionCampo);
                            }
                            else
                            {
                                textoBaseCambio = LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 1).FirstOrDefault() != null ? LIST_COFAWIN_MAPEO_CAMPOs.Where(x => x.id == 1).FirstOrDefault().Descripcion_usuario : "ha cambiado de {0} a {1}";
                                res = string.Format(textoBaseCambio, descripcionCampo, kvp.Value.nuevo);
                            }


                        }



                        i++;
                    }
                }


            }
            catch (Exception)
            {
            }


            // After an exception, the sentences built so far are returned.
            return res;
        }

        public static void Charge_LIST_PRODUCTOS_CAMBIOS_PRECIO()
        {

            // The cut-off is taken at call time, so reloading later moves the window forward.
            DateTime fecha_Corte = Fecha_corte_Penultimo_Precio();

            using (var context = new syvodex_web_prodEntities())
            {
                LIST_PRODUCTOS_CAMBIOS_PRECIOs = new List<PRODUCTOS_CAMBIOS_PRECIO>();
                // Must run before GetProductos and ParseProductoNormalToDTO, which read this
                // cache.
                LIST_PRODUCTOS_CAMBIOS_PRECIOs.AddRange(context.PRODUCTOS_CAMBIOS_PRECIO.Where(x => x.cambiosPrecioFechaCambio >= fecha_Corte).ToList());
            }
        }


        public static HISTORIAL_CAMBIOS_PRODUCTOS GetUltimoCambio()
        {
            HISTORIAL_CAMBIOS_PRODUCTOS res;
            using (var context = new syvodex_web_prodEntities())
            {

                // Newest row by fecha; null when the table is empty.
                res = context.HISTORIAL_CAMBIOS_PRODUCTOS.OrderByDescending(x => x.fecha).FirstOrDefault();
            }

            return res;
        }

        public void TranslatorJSON(List<CaldaVel.DTO.NomenclatorTableDTO> ListNomenclatorTableDTO)
        {
            try
            {
                // cambio is parsed before it is overwritten with the translated text. An exception
                // ends the loop, so later items keep their raw JSON.
                foreach (NomenclatorTableDTO item in ListNomenclatorTableDTO)
                {
                    item.cambio = CambioString_ES(GetClassJSON_y_Producto(item));
                }

            }
            catch (Exception)
            {
            }
        }

        public void TranslatorJSON_with_Product(List<CaldaVel.DTO.NomenclatorTableDTO> ListNomenclatorTableDTO)
        {
            foreach (NomenclatorTableDTO item in ListNomenclatorTableDTO)
            {
                // Prefixes each sentence with the product's descripcionpf and has no catch, so a
                // failure reaches the caller.
                item.cambio = item.Producto.descripcionpf + " " + CambioString_ES(GetClassJSON_y_Producto(item));
            }
        }

        /// <summary>
        /// Parses the item's JSON into the dictionary used by CambioString_ES; an empty string
        /// gives an empty dictionary. It may also rewrite item.colUltimoPrecio from the JSON's
        /// preciofacturacion entry.
        /// </summary>
        public classJSON_y_Producto GetClassJSON_y_Producto(NomenclatorTableDTO item)
        {
            var data = new Dictionary<String, classJSON>();

            classJSON_y_Producto resultado = new classJSON_y_Producto();
            if (item.cambio != "")
            {
                data = JsonConvert.DeserializeObject<Dictionary<string, classJSON>>(item.cambio);
            }
            resultado.nomenclatorTableDTO = item;

            classJSON cambioPrecio = new classJSON();

            // A non-empty date already in the past takes this branch and leaves colUltimoPrecio
            // untouched. The date is parsed with the current culture, so unparseable text throws
            // FormatException.
            if(item.colFechaNuevoCambio != null && item.colFechaNuevoCambio != "" && Convert.ToDateTime(item.colFechaNuevoCambio) < DateTime.Now)
            {
                cambioPrecio.nuevo = item.colFechaNuevoCambio.ToString();
                cambioPrecio.antiguo = item.colPrecioFacturacion.ToString();

            }
            else if (item.colPrecioFacturacion != null)
            {
                cambioPrecio.nuevo = item.colPrecioFacturacion.ToString();
                cambioPrecio.antiguo = item.colUltimoPrecio.ToString();

                // When the billing price equals the last price, colUltimoPrecio stays as it is.
                if (cambioPrecio.nuevo == cambioPrecio.antiguo)
                {
                    if (data.Count > 0)
                    {
                        KeyValuePair<string, classJSON> kvp = data.Where(x => x.Key.Equals("preciofacturacion")).FirstOrDefault();
                        cambioPrecio.antiguo = kvp.Value != null ? kvp.Value.antiguo ?? "" : "";
                    }
                }
                else
                {
                    // When the two prices differ, colUltimoPrecio becomes the JSON's old billing
                    // price, or "" without that entry. For example, "12.5" against "11" with an
                    // "antiguo" of "10.9" sets it to "10.9".
                    KeyValuePair<string, classJSON> kvp = data.Where(x => x.Key.Equals("preciofacturacion")).FirstOrDefault();
                    cambioPrecio.antiguo = kvp.Value != null ? kvp.Value.antiguo ?? "" : "";
                    item.colUltimoPrecio = cambioPrecio.antiguo;
                }
            }
    

            resultado.string_y_classJSON = data;
            return resultado;
        }

        # region Classes: Classes used to convert JSON

        /// <summary>
        /// Shape of one entry in the stored change JSON, keyed by column name.
        /// </summary>
        public class classJSON
        {
            public string nuevo { get; set; }
            public string antiguo { get; set; }
        }

        /// <summary>
        /// Pairs a DTO with its parsed changes, so CambioString_ES can check esNuevo alongside the
        /// dictionary.
        /// </summary>
        public class classJSON_y_Producto
        {
            public CaldaVel.DTO.NomenclatorTableDTO nomenclatorTableDTO { get; set; }
            public Dictionary<string, classJSON> string_y_classJSON { get; set; }
        }


        #endregion
    }

}
