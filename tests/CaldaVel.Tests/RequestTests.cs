/*
 * Tests product requests to a warehouse. The constructor seeds one warehouse and three request
 * products, one of them marked deleted. The first test follows the send path: load active
 * products, read the pharmacy's warehouse, and save the central header so it gets an id. The lines
 * are then saved under that id and both parts are copied locally. Last, the central header's sent
 * and email flags are set. The second test syncs headers, lines and products to local storage. It
 * checks the history order and the product lookup the request dialog uses.
 */
using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// A product request to a warehouse (Peticiones/Question) and its history
    /// (Peticiones/History and its dialog).
    /// </summary>
    public class RequestTests
    {
        public RequestTests()
        {
            TestData.Reset();
            TestData.SignedIn();
            // Product 11 is marked deleted and should never be offered. Only product 10 has a
            // multiple.
            TestData.Central(
                new ALMACENES { idAlmacen = 1, nombreAlmacen = "Valencia" },
                new PETICIONES_PRODUCTOS { id = 10, numArticulo = "A-10", desc = "Mascarillas", unidad = "caja", multiplo = 5 },
                new PETICIONES_PRODUCTOS { id = 11, numArticulo = "A-11", desc = "Retirado", borradoLogico = true },
                new PETICIONES_PRODUCTOS { id = 12, numArticulo = "A-12", desc = "Guantes", unidad = "caja" });
        }

        [Fact]
        public void RequestIsSentWithItsLinesAndListedUnderItsCentralNumber()
        {
            List<ProductDTO> productos;
            string almacen;
            using (var context = new syvodex_web_prodEntities())
            {
                // Filtering on borradoLogico != true drops product 11 and keeps the others.
                productos = ProductManagement.mapperProduct(context.PETICIONES_PRODUCTOS.Where(x => x.borradoLogico != true).ToList());
                int idFarma = Convert.ToInt32(Tools.getFarmacia());
                // FirstOrDefault gives null when the pharmacy has no contact row, and reading
                // almacen would then throw.
                almacen = context.CONTACTOS_NAVISION.FirstOrDefault(x => x.idContactoNavision == idFarma).almacen;
            }
            Assert.Equal(new[] { "A-10", "A-12" }, productos.Select(x => x.numArticulo));
            Assert.Equal(5, productos[0].multiplo);
            // Only this product gets a quantity, so it becomes the only line.
            productos[0].cantidad = 3;

            var dbl = new COFALOCALEntities();
            var cabeceraLocal = new L_PETICIONES_CABECERA { contacto_Navision = TestData.Pharmacy, fechaPeticion = DateTime.Now, idPeticion = 0, almacen = almacen };
            var cabeceraProd = new PETICIONES_CABECERA { contacto_Navision = TestData.Pharmacy, fechaPeticion = DateTime.Now, almacen = almacen };
            var listProducts = productos.Where(x => x.cantidad > 0).ToList();
            // Both line sets are built with request id 0, and each line receives the header id
            // below.
            var lineasLocal = ProductManagement.getConsultaLineasLocal(0, listProducts);
            var lineasProd = ProductManagement.getConsultaLineasProd(0, listProducts);
            bool enviado = true;
            using (var ctx = new syvodex_web_prodEntities())
            {
                ctx.PETICIONES_CABECERA.Add(cabeceraProd);
                Assert.True(ctx.SaveChanges() > 0);
                // The header's generated id is known only after the first SaveChanges.
                int idCab = cabeceraProd.idPeticion;
                // The Select sets each line's idPeticion and returns the same line.
                ctx.PETICIONES_LINEAS.AddRange(lineasProd.Select(c => { c.idPeticion = idCab; return c; }).ToList());
                // SaveChanges returns the number of rows written, so with no lines to save enviado
                // would be false.
                enviado = ctx.SaveChanges() > 0;
                cabeceraLocal.idPeticion = idCab;
                cabeceraLocal.isSended = enviado;
                dbl.L_PETICIONES_CABECERA.Add(cabeceraLocal);
                dbl.SaveChanges();
                dbl.L_PETICIONES_LINEAS.AddRange(lineasLocal.Select(c => { c.idPeticion = idCab; return c; }).ToList());
                dbl.SaveChanges();
                // The still-open context tracks cabeceraProd, so setting the flags and calling
                // SaveChanges updates the saved header.
                cabeceraProd.emailEnviado = false;
                cabeceraProd.isSended = enviado;
                ctx.SaveChanges();
            }

            using (var ctx = new syvodex_web_prodEntities())
            {
                Assert.True(ctx.PETICIONES_CABECERA.Single().isSended);
                Assert.Equal(3, ctx.PETICIONES_LINEAS.Single(x => x.idProducto == 10).cantidad);
            }
            HistoryClassPeticiones row = Assert.Single(HistoryClassPeticiones.getListHistoryClassPeticiones());
            // The request number joins the pharmacy number, an underscore and the central header
            // id (1).
            Assert.Equal("7001_1", row.sidPeticion);
            Assert.Equal("Valencia", row.almacen);
            Assert.Equal("Sí", row.enviado);
        }

        [Fact]
        public void HistorySyncBringsTheHeadersLinesAndProductsTheDialogReads()
        {
            // Headers 1 and 3 belong to this pharmacy and header 2 to another. Each has one line.
            TestData.Central(
                new PETICIONES_CABECERA { contacto_Navision = TestData.Pharmacy, fechaPeticion = DateTime.Now.AddDays(-3), almacen = "Valencia", isSended = true },
                new PETICIONES_CABECERA { contacto_Navision = 7999, fechaPeticion = DateTime.Now, almacen = "Alicante" },
                new PETICIONES_CABECERA { contacto_Navision = TestData.Pharmacy, fechaPeticion = DateTime.Now.AddDays(-1), almacen = "Valencia" },
                new PETICIONES_LINEAS { idPeticion = 1, idProducto = 10, cantidad = 4 },
                new PETICIONES_LINEAS { idPeticion = 2, idProducto = 12, cantidad = 1 },
                new PETICIONES_LINEAS { idPeticion = 3, idProducto = 12, cantidad = 20 });

            // && short-circuits, so the header and line syncs run only while DoUpdatePeticiones
            // reports a pending sync and the connection check passes.
            Assert.True(Tools.DoUpdatePeticiones() && Tools.OKConnection() && Tools.PeticionesSync() && Tools.PeticionesLineasSync());
            Tools.PeticionesUpdatedToYes();
            Assert.False(Tools.DoUpdatePeticiones());

            // Only this pharmacy's headers are listed, header 3 (1 day old) before header 1 (3
            // days old).
            Assert.Equal(new[] { "7001_3", "7001_1" }, HistoryClassPeticiones.getListHistoryClassPeticiones().Select(x => x.sidPeticion));
            List<L_PETICIONES_PRODUCTOS> productos = Tools.getProducts();
            var lineas = new COFALOCALEntities().L_PETICIONES_LINEAS.Where(x => x.idPeticion == 1).ToList();
            L_PETICIONES_LINEAS linea = Assert.Single(lineas);
            // The dialog shows a line's product as the article number and description joined by "
            // - ".
            Assert.Equal("A-10 - Mascarillas", productos.SingleOrDefault(x => x.id == linea.idProducto).numArticulo + " - " + productos.SingleOrDefault(x => x.id == linea.idProducto).desc);
            // Header 2 belongs to the other pharmacy, so its line was not copied.
            Assert.Empty(new COFALOCALEntities().L_PETICIONES_LINEAS.Where(x => x.idPeticion == 2).ToList());

            // A product added centrally after the first sync, then ordered: the dialog still finds it.
            TestData.Central(new PETICIONES_PRODUCTOS { id = 13, numArticulo = "A-13", desc = "Geles" });
            // No further sync runs, yet getProducts already returns the product added after the
            // first one.
            Assert.Equal("Geles", Tools.getProducts().SingleOrDefault(x => x.id == 13).desc);
        }
    }
}
