/*
 * Tests the catalogue search. MySQLConnectionByQuery loads categories, products and price changes
 * from seeded central rows. The test filters products by the chosen category name as the search
 * screen does. mapperNomenclatorTable_ofSearch and the NomenclatorTableDTO constructor then build
 * the displayed rows. Further tests check that NULL cells survive loading, and trace the rules for
 * the upcoming-price and last-price columns. Amounts appear with the Spanish comma because the
 * class runs under SpanishCulture.
 */
using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.DTOs;
using CaldaVel.Models.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Prod = CaldaVel.Models.prod;

namespace CaldaVel.Tests
{
    /// <summary>
    /// Catalogue search (Views/Nomenclator/NomenclatorSearchViewInMenu, class Search).
    /// </summary>
    [SpanishCulture]
    public class NomenclatorTests
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own loader after the
        /// constructor has reset the data.
        /// </summary>
        private readonly MySQLConnectionByQuery mysql = new MySQLConnectionByQuery();

        public NomenclatorTests()
        {
            TestData.Reset();
        }

        [Fact]
        public void SearchListsTheCategoriesInOrderAndTheProductsOfTheChosenOne()
        {
            DateTime upcoming = DateTime.Today.AddDays(10);
            // Category orden values run opposite to their ids, so sorting by orden is visible. The
            // 300-character supply note exercises truncation, and only 700001 has a price change.
            TestData.Central(
                new Prod.CATEGORIAS_PRODUCTOS { idCategoria = 1, nombre = "Productos farmacéuticos", orden = 2 },
                new Prod.CATEGORIAS_PRODUCTOS { idCategoria = 2, nombre = "Tiras reactivas", orden = 1 },
                new Prod.PRODUCTOS { idProducto = 1, nombre = "Ibuprofeno", idCategoria = 1, codesp = "700001", preciofacturacion = 2.50m },
                new Prod.PRODUCTOS { idProducto = 2, nombre = "Amoxicilina", idCategoria = 1, codesp = "700002", preciofacturacion = 3.10m, problemasSuministroObservaciones = new string('x', 300) },
                new Prod.PRODUCTOS { idProducto = 3, nombre = "Tiras", idCategoria = 2, codesp = "700003" },
                new Prod.PRODUCTOS_CAMBIOS_PRECIO { codProducto = "700001", cambiosPrecioPVPIva = 2.75m, cambiosPrecioFechaCambio = upcoming });

            // InitializeComboBox: the categories by their order.
            Assert.Equal(new[] { "Tiras reactivas", "Productos farmacéuticos" },
                mysql.ChargeCategoriasProducto().OrderBy(x => x.orden).Select(x => x.nombre));

            // ChargeProducts for the chosen category.
            string selected = "Productos farmacéuticos";
            List<PRODUCTOS> productos = mysql.ChargeProductos();
            // List.Find returns null when no category has the chosen name, and reading idCategoria
            // would then throw a NullReferenceException.
            int idCategoria = mysql.ChargeCategoriasProducto().Find(x => x.nombre.Equals(selected)).idCategoria;
            productos = productos.Where(x => x.idCategoria.Equals(idCategoria)).ToList();
            PRODUCTOS_CAMBIOS_PRECIO_mysql cambio = Assert.Single(mysql.ChargeProductosCambiosPrecio());
            // A null history gives rows with no change text.
            List<NomenclatorTableDTO> list = new NomenclatorBL().mapperNomenclatorTable_ofSearch(productos, selected, null);

            // Rows come back as Amoxicilina then Ibuprofeno, the reverse of the seeding order.
            Assert.Equal(new[] { "Amoxicilina", "Ibuprofeno" }, list.Select(x => x.Producto.nombre));
            // Billing prices are shown with two decimals and a comma, so 3.10m becomes "3,10".
            Assert.Equal(new[] { "3,10", "2,50" }, list.Select(x => x.colPrecioFacturacion));
            // The 300-character supply note is cut to 256 characters.
            Assert.Equal(256, list[0].problemasSuministro.Length);
            // Ibuprofeno has an upcoming price change and no catalogue price date, and its
            // last-change date column shows the first day of the current month.
            Assert.Equal(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd/MM/yyyy"), list[1].colUltimaFechaCambio);
            Assert.Equal(("700001", 2.75m, upcoming), (cambio.codProducto, cambio.cambiosPrecioPVPIva, cambio.cambiosPrecioFechaCambio));
            // A history holding only other products' changes leaves the row without one.
            Assert.Equal("", new NomenclatorTableDTO(productos[0], selected, new List<Prod.HISTORIAL_CAMBIOS_PRODUCTOS> { new Prod.HISTORIAL_CAMBIOS_PRODUCTOS { codesp = "700003", cambios = "{}" } }).cambio);
        }

        /// <summary>
        /// A NULL in a nullable column of one row must not empty the category selector or the
        /// result list of every search.
        /// </summary>
        [Fact]
        public void EmptyOptionalCellsDoNotStopTheLoads()
        {
            // Each row leaves one nullable column NULL: the category order, the product category
            // and price, and the price-change amount.
            TestData.Central(
                new Prod.CATEGORIAS_PRODUCTOS { idCategoria = 1, nombre = "Productos farmacéuticos", orden = null },
                new Prod.PRODUCTOS { idProducto = 1, nombre = "Sin categoría", idCategoria = null },
                new Prod.PRODUCTOS_CAMBIOS_PRECIO { codProducto = "700001", cambiosPrecioPVPIva = null, cambiosPrecioFechaCambio = DateTime.Today });

            // Each load still returns its single row, and every NULL arrives as null rather than a
            // default value.
            Assert.Null(Assert.Single(mysql.ChargeCategoriasProducto()).orden);
            PRODUCTOS producto = Assert.Single(mysql.ChargeProductos());
            Assert.Null(producto.idCategoria);
            Assert.Null(producto.preciofacturacion);
            Assert.Null(Assert.Single(mysql.ChargeProductosCambiosPrecio()).cambiosPrecioPVPIva);
        }

        /// <summary>
        /// The price-change columns of a catalogue row: changes newest first, billing price 10.00.
        /// </summary>
        [Fact]
        public void PriceChangeColumnsShowTheUpcomingAndTheLastPrice()
        {
            // Read once so the change dates and the expected dd/MM/yyyy text come from the same
            // instant.
            DateTime now = DateTime.Now;
            // Builds a 700001 row with billing price 10.00, an optional catalogue price date, and
            // one price change per (days from now, price) pair, passed as the constructor's fourth
            // argument.
            NomenclatorTableDTO Row(DateTime? catalogueDate, params (int days, decimal price)[] changes)
            {
                var producto = new PRODUCTOS { codesp = "700001", preciofacturacion = 10.00m, fecha_preciofacturacion = catalogueDate };
                var cambios = changes.Select(c => new Prod.PRODUCTOS_CAMBIOS_PRECIO { codProducto = "700001", cambiosPrecioPVPIva = c.price, cambiosPrecioFechaCambio = now.AddDays(c.days) }).ToList();
                return new NomenclatorTableDTO(producto, "", null, cambios);
            }

            // The +5-day 11.00 change fills the new price and date and sets tipoNaranja. The
            // -20-day 9.00 change, already in force with no catalogue date, becomes the last
            // price.
            NomenclatorTableDTO upcoming = Row(null, (5, 11.00m), (-20, 9.00m));
            Assert.Equal(("11,00", now.AddDays(5).ToString("dd/MM/yyyy"), "9,00", true),
                (upcoming.colPrecioNuevo, upcoming.colFechaNuevoCambio, upcoming.colUltimoPrecio, upcoming.tipoNaranja));
            // An upcoming change alone leaves the last price empty.
            Assert.Equal("", Row(null, (5, 11.00m)).colUltimoPrecio);
            // A change already in force, later than the catalogue's price date, is the last price...
            Assert.Equal("9,00", Row(now.AddDays(-30), (-20, 9.00m)).colUltimoPrecio);
            // ...unless it equals the billing price, or the catalogue is newer than the change.
            Assert.Equal("", Row(now.AddDays(-30), (-20, 10.00m)).colUltimoPrecio);
            // The catalogue date is 1 day back, newer than the 20-day-old change, so no last price
            // is shown.
            Assert.Equal("", Row(now.AddDays(-1), (-20, 9.00m)).colUltimoPrecio);
            NomenclatorTableDTO none = Row(null);
            // With no changes, only the billing price is shown and tipoNaranja stays false.
            Assert.Equal(("10,00", "", "", false), (none.colPrecioFacturacion, none.colPrecioNuevo, none.colUltimoPrecio, none.tipoNaranja));
        }
    }
}
