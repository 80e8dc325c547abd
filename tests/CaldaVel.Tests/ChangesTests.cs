/*
 * Tests how recent catalogue changes turn into rows and texts, and when the change toast of the
 * main window fires. Each test seeds central rows with TestData.Central and then calls the
 * NomenclatorBL steps in the order the screens call them. The Charge_ methods fill static lists,
 * namely the price changes, the field mapping and the categories. GetNomenclatorTableDTO_Cambios,
 * CambioString_ES and TranslatorJSON later read those lists. The toast tests pair
 * Fecha_corte_Toast with the member's last-notice row and the optional day limit in
 * C_COFAWIN_VARS.
 */
using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.prod;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// Recent catalogue changes (Views/Nomenclator/changes), their texts, and the change
    /// toast of the main window (Views/Main).
    /// </summary>
    [SpanishCulture]
    public class ChangesTests
    {
        /// <summary>
        /// Captured once, when the class is first used. Every Change date and every Now-based bound
        /// therefore shares one reference instant, and a slow run shifts them all together.
        /// </summary>
        private static readonly DateTime Now = DateTime.Now;

        /// <summary>
        /// xUnit builds a new instance for each test, so Reset runs before every test and rows
        /// seeded by one test never reach another.
        /// </summary>
        public ChangesTests()
        {
            TestData.Reset();
        }

        /// <summary>
        /// Builds a history row dated hoursAgo before Now, so 48 gives two days back. cambios is
        /// JSON that maps each field name to its nuevo and antiguo values.
        /// </summary>
        private static HISTORIAL_CAMBIOS_PRODUCTOS Change(int id, string codesp, double hoursAgo, string cambios, bool esnuevo = false)
        {
            return new HISTORIAL_CAMBIOS_PRODUCTOS { id = id, codesp = codesp, fecha = Now.AddHours(-hoursAgo), cambios = cambios, esnuevo = esnuevo };
        }

        [Fact]
        public void ChangesScreenListsEachChangedProductOnceNewestFirstInWords()
        {
            // Midnight five days ahead, so the dd/MM/yyyy text expected for the upcoming price
            // change does not depend on the time of day.
            DateTime upcoming = Now.Date.AddDays(5);
            // The mapping rows without Nombre_campo hold the sentence templates, and the others
            // map field names to labels. 700001 has two changes. 700004's only change is 30 days
            // old. 700003 has no history row but has one upcoming and one past price change.
            TestData.Central(
                new C_COFAWIN_MAPEO_CAMPOS { id = 1, Descripcion_usuario = "{0} ha cambiado a {1}" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 2, Descripcion_usuario = "Producto nuevo en el nomenclátor" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 3, Nombre_campo = "preciofacturacion", Descripcion_usuario = "Precio de facturación" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 4, Nombre_campo = "situacion", Descripcion_usuario = "Situación" },
                new CATEGORIAS_PRODUCTOS { idCategoria = 1, nombre = "Productos farmacéuticos", orden = 1 },
                new PRODUCTOS { idProducto = 1, codesp = "700001", idCategoria = 1, descripcionpf = "Ibuprofeno", preciofacturacion = 12.50m, descripcion2 = "Caja 20" },
                new PRODUCTOS { idProducto = 2, codesp = "700002", idCategoria = 1, descripcionpf = "Amoxicilina" },
                new PRODUCTOS { idProducto = 3, codesp = "700003", idCategoria = 1, descripcionpf = "Paracetamol", preciofacturacion = 14.00m },
                new PRODUCTOS { idProducto = 4, codesp = "700004", idCategoria = 1, descripcionpf = "Antiguo" },
                Change(1, "700001", 1, "{\"preciofacturacion\":{\"nuevo\":\"12.50\",\"antiguo\":\"10.00\"}}"),
                Change(2, "700001", 48, "{\"situacion\":{\"nuevo\":\"B\",\"antiguo\":\"A\"}}"),
                Change(3, "700002", 3, "{\"codesp\":{\"nuevo\":\"700002\",\"antiguo\":\"\"}}", esnuevo: true),
                Change(4, "700004", 24 * 30, "{\"situacion\":{\"nuevo\":\"B\",\"antiguo\":\"A\"}}"),
                new PRODUCTOS_CAMBIOS_PRECIO { codProducto = "700003", cambiosPrecioPVPIva = 15.00m, cambiosPrecioFechaCambio = upcoming },
                new PRODUCTOS_CAMBIOS_PRECIO { codProducto = "700003", cambiosPrecioPVPIva = 13.00m, cambiosPrecioFechaCambio = Now.AddDays(-4) });

            // Changes.LoadDataGrid, in its order.
            NomenclatorBL.Charge_LIST_PRODUCTOS_CAMBIOS_PRECIO();
            NomenclatorBL.Charge_LIST_COFAWIN_MAPEO_CAMPOs();
            NomenclatorBL.Charge_LIST_CATEGORIAS_PRODUCTOS();
            // The table is built only after the three static lists are loaded, so the mapping and
            // price changes it reads are already in place.
            List<NomenclatorTableDTO> rows = new NomenclatorBL().GetNomenclatorTableDTO_Cambios();

            // 700001 (newest change 1 h ago) comes first, then 700002 (3 h). 700003 is included
            // only through its price changes. 700004 is left out because its change is too old.
            // 700001 appears once although it has two changes.
            Assert.Equal(new[] { "700001", "700002", "700003" }, rows.Select(x => x.Producto.codesp));
            // The old billing price keeps the JSON's own text with a dot ("10.00"). Prices taken
            // from the price-change table are formatted with the Spanish comma. colInfo prefixes
            // descripcion2.
            Assert.Equal(("Precio de facturación ha cambiado a 12.50", "10.00", "Descripción: Caja 20"),
                (rows[0].cambio, rows[0].colUltimoPrecio, rows[0].colInfo));
            // A row flagged esnuevo gets only the new-product sentence, with no line for the
            // codesp field in its JSON.
            Assert.Equal("Producto nuevo en el nomenclátor", rows[1].cambio);
            // Of 700003's two price changes, only the upcoming 15.00 fills the new-price and date
            // columns. Its cambio stays empty because it has no history row.
            Assert.Equal(("", "15,00", upcoming.ToString("dd/MM/yyyy")), (rows[2].cambio, rows[2].colPrecioNuevo, rows[2].colFechaNuevoCambio));
            // Loading keeps both price changes of 700003, so the choice of the upcoming one
            // happens when rows are built.
            Assert.Equal(2, NomenclatorBL.LIST_PRODUCTOS_CAMBIOS_PRECIOs.Count(x => x.codProducto == "700003"));
            // Of a product's several changes, the newest is the one shown.
            TestData.Central(Change(5, "700001", 0.5, "{\"situacion\":{\"nuevo\":\"S\",\"antiguo\":\"B\"}}"));
            // The static lists are not reloaded here. The half-hour-old change becomes 700001's
            // newest, so its row now reads the Situación change instead of the price change.
            Assert.Equal("Situación ha cambiado a S", new NomenclatorBL().GetNomenclatorTableDTO_Cambios()[0].cambio);
        }

        /// <summary>
        /// One line per field; cleared (empty or null) fields say so; labels matched without case,
        /// unmapped fields by their lowercased name; a new product only says it is new.
        /// </summary>
        [Fact]
        public void ChangeTextsFollowTheFieldMapping()
        {
            // Sets the static mapping directly instead of loading it. Labels differ in case from
            // the JSON keys below ("situacion" vs "Situacion", "PvpIva" vs "PVPIVA"), and id 22
            // carries the cleared-field sentence.
            NomenclatorBL.LIST_COFAWIN_MAPEO_CAMPOs = new List<C_COFAWIN_MAPEO_CAMPOS>
            {
                new C_COFAWIN_MAPEO_CAMPOS { id = 1, Descripcion_usuario = "{0} ha cambiado a {1}" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 22, Descripcion_usuario = "Ya no hay {0}" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 5, Nombre_campo = "situacion", Descripcion_usuario = "Situación" },
                new C_COFAWIN_MAPEO_CAMPOS { id = 6, Nombre_campo = "PvpIva", Descripcion_usuario = "PVP con IVA" },
            };
            // Wraps an empty product row carrying only the esNuevo flag, passes CambioString_ES
            // the parsed JSON, and returns its text.
            string Text(bool esNuevo, string json)
            {
                var row = new NomenclatorTableDTO(new Models.DTOs.PRODUCTOS(), "", null) { esNuevo = esNuevo };
                return new NomenclatorBL().CambioString_ES(new NomenclatorBL.classJSON_y_Producto
                {
                    nomenclatorTableDTO = row,
                    string_y_classJSON = JsonConvert.DeserializeObject<Dictionary<string, NomenclatorBL.classJSON>>(json),
                });
            }

            string json = "{\"Situacion\":{\"nuevo\":\"\",\"antiguo\":\"A\"},\"PVPIVA\":{\"nuevo\":\"3.00\",\"antiguo\":\"2.00\"},\"Visado\":{\"nuevo\":null,\"antiguo\":\"S\"}}";
            // Lines follow the JSON key order and are joined after an empty first item, so the
            // text starts with a line break. An empty value and a null value both use the cleared
            // sentence. The unmapped "Visado" falls back to "visado".
            Assert.Equal(string.Join(Environment.NewLine, "", "Ya no hay Situación", "PVP con IVA ha cambiado a 3.00", "Ya no hay visado"), Text(false, json));
            // The new-product text replaces every field line, and it is not taken from the mapping
            // list set above.
            Assert.Equal("Es un producto nuevo", Text(true, json));
            // A billing price change with no old value still translates.
            var sinAntiguo = new NomenclatorTableDTO(new Models.DTOs.PRODUCTOS { preciofacturacion = 14.00m }, "", null) { cambio = "{\"preciofacturacion\":{\"nuevo\":\"14.00\",\"antiguo\":null}}" };
            // TranslatorJSON rewrites each row's cambio in place, from JSON to text.
            new NomenclatorBL().TranslatorJSON(new List<NomenclatorTableDTO> { sinAntiguo });
            // The mapping set above has no preciofacturacion entry, so the raw field name is used.
            // A null antiguo does not stop the translation, and this result has no leading line
            // break.
            Assert.Equal("preciofacturacion ha cambiado a 14.00", sinAntiguo.cambio);
        }

        /// <summary>
        /// From the last notice, but at most the configured days back (3 when unset).
        /// </summary>
        [Theory]
        [InlineData(null, "4", 4 * 24)]
        [InlineData(10 * 24, "4", 4 * 24)]
        [InlineData(36, "4", 36)]
        [InlineData(10 * 24, "none", 3 * 24)]
        [InlineData(10 * 24, "null", 3 * 24)]
        public void ToastCountsFromTheLastNoticeWithinTheConfiguredDays(int? lastNoticeHoursAgo, string days, int expectedHoursAgo)
        {
            // Cases: with no notice, the limit gives 4 days. A notice 10 days old is clipped to 4
            // days. A notice 36 h old, within 4 days, is used as is. No vars row and a null
            // setting both give 3 days.
            TestData.SignedIn();
            if (days != "none")
            {
                // days is a string so one parameter can express no row ("none"), a row holding
                // null ("null") and a number of days.
                TestData.Central(new C_COFAWIN_VARS { id = 1, Nomenclator_Dias_Notificaciones = days == "null" ? (int?)null : int.Parse(days) });
            }
            if (lastNoticeHoursAgo.HasValue)
            {
                // The notice row is keyed by the member number as text, as the main window stores
                // it.
                TestData.Central(new C_COFAWIN_TOASTS_USER_DATE { colegiado = TestData.Member.ToString(), fecha_ultimo_aviso = DateTime.Now.AddHours(-lastNoticeHoursAgo.Value) });
            }

            DateTime cutOff = NomenclatorBL.Fecha_corte_Toast();

            // Fecha_corte_Toast and this line read the clock separately, hence the tolerance of
            // 0.01 h (36 s).
            Assert.InRange((DateTime.Now - cutOff).TotalHours, expectedHoursAgo - 0.01, expectedHoursAgo + 0.01);
        }

        [Fact]
        public void StartUpToastCountsProductsChangedSinceTheCutOffAndRecordsTheNotice()
        {
            TestData.SignedIn();
            // No day limit is seeded, so the 3-day default (72 h) does not clip the 30-hour-old
            // notice, and the cut-off is 30 h ago.
            TestData.Central(
                new C_COFAWIN_TOASTS_USER_DATE { colegiado = TestData.Member.ToString(), fecha_ultimo_aviso = Now.AddHours(-30) },
                Change(1, "700001", 50, "{}"),
                Change(2, "700001", 2, "{}"),
                Change(3, "700002", 40, "{}"),
                Change(4, "700003", 1, "{}"));

            // Main(): a toast when the latest change is after the cut-off, counting the products
            // whose newest change (highest id) is after it.
            DateTime cutOff = NomenclatorBL.Fecha_corte_Toast();
            HISTORIAL_CAMBIOS_PRODUCTOS last = NomenclatorBL.GetUltimoCambio();
            // Here id 4 is both the highest id and the most recent date (1 h ago).
            Assert.Equal(4, last.id);
            Assert.True(cutOff < last.fecha);
            // 700001's newest change (2 h) is after the cut-off, and so is 700003's (1 h). 700002
            // changed only 40 h ago. That gives 2.
            Assert.Equal(2, NomenclatorBL.GetListCambiosProductos_Toast(cutOff));
            // The toast itself (ToastContentBuilder.Show) needs Windows; with nothing to show, the
            // notice date is still recorded on the member's one row.
            NomenclatorBL.GetToastNotifications(DateTime.Now);

            using (var db = new syvodex_web_prodEntities())
            {
                // Assert.Single shows that the existing notice row is updated rather than a second
                // row added.
                C_COFAWIN_TOASTS_USER_DATE notice = Assert.Single(db.C_COFAWIN_TOASTS_USER_DATE.ToList());
                // The lower bound is a minute before Now, so the old value from 30 h ago would
                // fail and only a fresh write passes.
                Assert.InRange(notice.fecha_ultimo_aviso.Value, Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }
    }
}
