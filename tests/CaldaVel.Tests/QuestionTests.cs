/*
 * Tests how queries reach the central database and the local history. A question, a
 * lost-connection report and a dispensing query are each added to the central context, then marked
 * sent with email pending in a second context. A local copy is stored in COFALOCALEntities under
 * the central id. HistoryClass.getListHistoryClass lists local rows by type, newest first, with
 * shortened texts and "Sí"/"No" flags. The sync tests copy only this pharmacy's central rows to
 * local storage and check the DoUpdate flags. Tools.maxCONSULTAS_* returns one more than the
 * highest local id.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using System;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// A question, a lost-connection report and a dispensing query, each sent to the
    /// central database, kept locally and listed in its history, as the Question and History
    /// screens do it.
    /// </summary>
    public class QuestionTests
    {
        /// <summary>
        /// The signed-in user and pharmacy contact are read once in the constructor and fill the
        /// sender fields of every question.
        /// </summary>
        private readonly L_USUARIOS userLogged;
        private readonly CONTACTOS_NAVISION farmaciaLogged;

        public QuestionTests()
        {
            TestData.Reset();
            userLogged = TestData.SignedIn();
            // The pharmacy contact is looked up by the number Tools.getFarmacia returns.
            farmaciaLogged = Tools.thisFarmacia(Convert.ToInt32(Tools.getFarmacia()));
            // Another pharmacy's question takes the first central id.
            TestData.Central(new CONSULTAS_DUDAS { numFarmacia = "7999", consulta = "otra", fecha = DateTime.Now.AddDays(-9), tipoDeConsulta = 1 });
        }

        /// <summary>
        /// Dudas/Question (tipo 1) and Conexion/Question (tipo 2): central insert, sent flags, and
        /// the local copy under the central id.
        /// </summary>
        private CONSULTAS_DUDAS send(int tipo, string texto)
        {
            // tipo decides which history lists the question. The ADSL and phone fields are copied
            // from the pharmacy contact.
            var consultaProd = new CONSULTAS_DUDAS { nombreFarmacia = farmaciaLogged.nombre, numFarmacia = Tools.getFarmacia(), tfnoADSL = farmaciaLogged.telefonoADSL, numAdminADSL = farmaciaLogged.numAdmADSL, telefono = farmaciaLogged.telefono, nombre = userLogged.nombre, consulta = texto, fecha = DateTime.Now, tipoDeConsulta = tipo };
            // The local copy starts with the next local id, and that id is replaced by the central
            // one once it is known.
            var consultaLocal = new L_CONSULTAS_DUDAS { idConsulta = Tools.maxCONSULTAS_DUDAS(), nombreFarmacia = farmaciaLogged.nombre, numFarmacia = Tools.getFarmacia(), telefonoADSL = farmaciaLogged.telefonoADSL, nAdminADSL = farmaciaLogged.numAdmADSL, telefono = farmaciaLogged.telefono, nombre = userLogged.nombre, consulta = texto, fecha = DateTime.Now, tipoConsulta = tipo };
            using (var dbP = new syvodex_web_prodEntities())
            {
                dbP.CONSULTAS_DUDAS.Add(consultaProd);
                // SaveChanges fills the database-generated idConsulta on consultaProd.
                dbP.SaveChanges();
            }
            using (var dbP = new syvodex_web_prodEntities())
            {
                // Both First calls return the same tracked entity of this context, so the sent and
                // email flags are saved together.
                dbP.CONSULTAS_DUDAS.First(x => x.idConsulta == consultaProd.idConsulta).isSended = true;
                consultaLocal.idConsulta = consultaProd.idConsulta;
                dbP.CONSULTAS_DUDAS.First(x => x.idConsulta == consultaProd.idConsulta).emailEnviado = false;
                dbP.SaveChanges();
            }
            var db1 = new COFALOCALEntities();
            // The local copy is stored as already sent, matching the central flag just saved.
            consultaLocal.isSended = true;
            db1.L_CONSULTAS_DUDAS.Add(consultaLocal);
            db1.SaveChanges();
            return consultaProd;
        }

        [Fact]
        public void QuestionIsSentKeptUnderTheCentralIdAndListed()
        {
            CONSULTAS_DUDAS sent = send(Constants.TipoDudaIncidencia, "¿Cómo anulo una receta?");

            using (var dbP = new syvodex_web_prodEntities())
            {
                // Id 2 is used because the constructor's question from another pharmacy took id 1.
                CONSULTAS_DUDAS central = dbP.CONSULTAS_DUDAS.Find(2);
                Assert.True(central.isSended);
                Assert.False(central.emailEnviado);
                // The admin number comes from the pharmacy contact that TestData seeds.
                Assert.Equal("ADM-1", central.numAdminADSL);
            }
            // Only local rows are listed, so the other pharmacy's central question does not
            // appear.
            HistoryClass row = Assert.Single(HistoryClass.getListHistoryClass(Constants.TipoDudaIncidencia));
            Assert.Equal("¿Cómo anulo una receta?", row.consulta);
            Assert.Equal("Sí", row.enviado);
            // The only local id is 2, so the next one is 3.
            Assert.Equal(3, Tools.maxCONSULTAS_DUDAS());
        }

        [Fact]
        public void LostConnectionReportIsListedOnlyInItsOwnHistory()
        {
            send(Constants.TipoDudaIncidencia, "Duda");
            send(Constants.TipoNoConexion, "Sin línea desde las 9");

            // Each type's history holds only its own query, though both sit in the same local
            // table.
            Assert.Equal("Sin línea desde las 9", Assert.Single(HistoryClass.getListHistoryClass(Constants.TipoNoConexion)).consulta);
            Assert.Equal("Duda", Assert.Single(HistoryClass.getListHistoryClass(Constants.TipoDudaIncidencia)).consulta);
        }

        [Fact]
        public void HistorySyncCopiesThePharmacyRowsOnceAndListsThemNewestFirstAndShortened()
        {
            // 80 characters, longer than the shortened text keeps.
            string larga = new string('x', 80);
            // With the constructor's row at id 1, these get central ids 2, 3 and 4. Only the first
            // is marked sent.
            TestData.Central(
                new CONSULTAS_DUDAS { numFarmacia = "7001", nombre = "Un nombre bastante largo", consulta = "antigua", fecha = DateTime.Now.AddDays(-2), tipoDeConsulta = 1, isSended = true },
                new CONSULTAS_DUDAS { numFarmacia = "7001", nombre = "Ana", consulta = larga, fecha = DateTime.Now.AddDays(-1), tipoDeConsulta = 1 },
                new CONSULTAS_DUDAS { numFarmacia = "7001", consulta = "sin línea", fecha = DateTime.Now, tipoDeConsulta = 2 });

            // && short-circuits, so the sync only runs while DoUpdateDudas reports a pending sync
            // and the connection check passes.
            Assert.True(Tools.DoUpdateDudas() && Tools.OKConnection() && Tools.ConsultasSync());
            Tools.DudasUpdatedToYes();
            // After DudasUpdatedToYes, the question sync no longer reports as pending.
            Assert.False(Tools.DoUpdateDudas());

            var historia = HistoryClass.getListHistoryClass(1);
            // Type 1 lists the day-old row before the two-day-old one. The type 2 row is kept out.
            Assert.Equal(new[] { larga, "antigua" }, historia.Select(x => x.consulta));
            // 57 characters plus "..." gives 60 characters for the 80-character text.
            Assert.Equal(new string('x', 57) + "...", historia[0].shortConsulta);
            Assert.Equal("No", historia[0].enviado);
            // The name keeps its first 16 characters, "Un nombre bastan", followed by "...".
            Assert.Equal("Un nombre bastan...", historia[1].shortNombre);
            Assert.Equal("Sí", historia[1].enviado);
            // The highest copied id is 4, so the next local id is 5.
            Assert.Equal(5, Tools.maxCONSULTAS_DUDAS());
        }

        [Fact]
        public void DispensingQueryIsSentAndShownWithItsCheck()
        {
            // A fixed dispensing time, so the "dd/MM/yyyy HH:mm" text can be checked exactly.
            DateTime dispensada = new DateTime(2026, 3, 5, 16, 30, 0);
            // The SIP has 20 digits, longer than the 16 characters the history keeps.
            var consultaProd = new CONSULTAS_DISPENSACION { numFarmacia = Tools.getFarmacia(), sip = "12345678901234567890", codigoProducto = "654321", comprobadaDispensacion = true, fechaHoraDispensacion = dispensada, consulta = "¿Se dispensó?", fecha = DateTime.Now };
            var consultaLocal = new L_CONSULTAS_DISPENSACION { idConsulta = Tools.maxCONSULTAS_DISPENSACION(), numFarmacia = Tools.getFarmacia(), sip = consultaProd.sip, codigoProducto = "654321", comprobadaDispensacion = true, fechaHoraDispensacion = dispensada, consulta = "¿Se dispensó?", fecha = DateTime.Now };
            using (var dbp = new syvodex_web_prodEntities())
            {
                dbp.CONSULTAS_DISPENSACION.Add(consultaProd);
                dbp.SaveChanges();
            }
            using (var dbp = new syvodex_web_prodEntities())
            {
                // Attach lets the new context track the already-saved entity, so the flag changes
                // made below are written by SaveChanges without reloading the row.
                dbp.CONSULTAS_DISPENSACION.Attach(consultaProd);
                consultaProd.isSended = true;
                consultaLocal.idConsulta = consultaProd.idConsulta;
                consultaProd.emailEnviado = false;
                dbp.SaveChanges();
            }
            var dbl = new COFALOCALEntities();
            consultaLocal.isSended = true;
            dbl.L_CONSULTAS_DISPENSACION.Add(consultaLocal);
            dbl.SaveChanges();

            using (var dbp = new syvodex_web_prodEntities())
            {
                // No other dispensing rows exist, so the first central id is 1.
                Assert.True(dbp.CONSULTAS_DISPENSACION.Find(1).isSended);
            }
            HistoryClass row = Assert.Single(HistoryClass.getListHistoryClass(Constants.TipoMailDispensacion));
            Assert.Equal("Sí", row.comprobadaDispensacion);
            Assert.Equal("05/03/2026 16:30", row.fechaHoraDispensacion);
            // The first 16 digits plus "...".
            Assert.Equal("1234567890123456...", row.shortSIP);
            Assert.Equal("Sí", row.enviado);
        }

        [Fact]
        public void DispensingSyncCopiesThePharmacyRowsOnce()
        {
            // One row belongs to this pharmacy (7001) and one to another, so the sync should copy
            // only the first.
            TestData.Central(
                new CONSULTAS_DISPENSACION { numFarmacia = "7001", consulta = "nuestra", fecha = DateTime.Now },
                new CONSULTAS_DISPENSACION { numFarmacia = "7999", consulta = "ajena", fecha = DateTime.Now });

            Assert.True(Tools.DoUpdateDispensacion() && Tools.DispensacionesSync());
            Tools.DispensacionesUpdatedToYes();

            // Marking dispensing synced clears only its own flag, and the question sync stays
            // pending.
            Assert.False(Tools.DoUpdateDispensacion());
            Assert.True(Tools.DoUpdateDudas());
            HistoryClass row = Assert.Single(HistoryClass.getListHistoryClass(13));
            // The unset check flag shows "No", and a missing dispensing time gives an empty
            // string.
            Assert.Equal("No", row.comprobadaDispensacion);
            Assert.Equal(string.Empty, row.fechaHoraDispensacion);
            // Only central id 1 was copied, so the next local id is 2. The other pharmacy's id 2
            // is absent.
            Assert.Equal(2, Tools.maxCONSULTAS_DISPENSACION());
        }
    }
}
