using CaldaVel.BL;
using CaldaVel.DTO;
using CaldaVel.Models.DTOs;
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Models.Query;
using CaldaVel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// Rapid test registration (Views/TestCovid/New) and its history (History).
    /// </summary>
    public class TestCovidTests
    {
        private readonly TestCovidManager manager = new TestCovidManager();
        private readonly MySQLConnectionByQuery mysql = new MySQLConnectionByQuery();

        public TestCovidTests()
        {
            TestData.Reset();
        }

        [Fact]
        public void ScannedCardIsRegisteredForThePharmacyAndListedInTheHistory()
        {
            L_USUARIOS user = TestData.SignedIn();
            CentralSql.Run("INSERT INTO TEST_COVID_TIPOS (nombre, softDelete) VALUES ('Marca A', NULL), ('Marca B', 1), ('Marca C', 0)");

            // New(): the member's pharmacy and the manufacturer list.
            Assert.True(Tools.OKConnection());
            CONTACTOS_NAVISION farmacia = Tools.thisFarmacia(Convert.ToInt32(Tools.getFarmacia()));
            Assert.Equal(new[] { "Marca A", "Marca C" }, mysql.ChargeTCovidTipo().Select(x => x.nombre));

            // btnComprobarSIP_Click: a 14-character barcode gives the SIP and the issue date.
            string barcode = "12345678010327";
            string sip = manager.GetSipByBarCode(barcode);
            string fecha = manager.GetDateByBarcode(barcode);
            Assert.Equal(("12345678", "03/27"), (sip, fecha));

            // btnEnviarTestCovid_Click: MM/AA is day 1 of that month; the pharmacy code is the last
            // three digits of its id (7001 gives "001").
            string[] mmaa = fecha.Split('/');
            var test = new TEST_COVID("001", farmacia.nombre, sip, user.nombre, user.idContactoNavision.ToString(),
                new DateTime(int.Parse(mmaa[1]) + 2000, int.Parse(mmaa[0]), 1), "Positivo", "Marca C");
            Assert.True(manager.InsertNewTestCovidLine(test));
            Assert.Equal("3_1|Farmacia Central|51003|2027-03-01|DESCONOCIDO",
                CentralSql.Scalar("SELECT CONCAT_WS('|', idOrigen, origen, entidad, DATE(fechaExpedicion), nombre) FROM TEST_COVID"));

            // History(): the member's tests.
            TCovidDTO row = Assert.Single(mysql.ChargeTCovid(user.idContactoNavision.ToString()));
            Assert.Equal(("12345678", "Marca C", "Positivo"), (row.Sip, row.Fabricante, row.Resultado));
        }

        /// <summary>
        /// A month 00 or above 12, a year that is no number, or no six-character date part after
        /// the 8-character SIP leaves the placeholder, which the send check refuses.
        /// </summary>
        [Theory]
        [InlineData("12345678010027")] // month 00
        [InlineData("12345678011327")] // month 13
        [InlineData("123456780103XY")] // year not a number
        [InlineData("123456780103271")] // 15 characters: no date part of six
        public void BarcodeWithoutAValidDateGivesThePlaceholder(string barcode)
        {
            Assert.Equal("12345678", manager.GetSipByBarCode(barcode));
            Assert.Equal("MM/AA", manager.GetDateByBarcode(barcode));
        }

        [Fact]
        public void HistoryShowsOnlyTheMembersTestsNewestFirstWithLongNamesCut()
        {
            TEST_COVID older = Test("4021", "11111111", "Marca A");
            older.fechaMuestra = DateTime.Now.AddDays(-2);
            Assert.True(manager.InsertNewTestCovidLine(older));
            Assert.True(manager.InsertNewTestCovidLine(Test("4021", "22222222", new string('F', 80))));
            Assert.True(manager.InsertNewTestCovidLine(Test("5000", "33333333", "Marca A")));
            // A record the database refuses gives false, the screen's error message.
            TEST_COVID refused = Test("4021", "44444444", "Marca A");
            refused.origen = new string('O', 300);
            Assert.False(manager.InsertNewTestCovidLine(refused));

            List<TCovidDTO> history = mysql.ChargeTCovid("4021");
            Assert.Equal(new[] { "22222222", "11111111" }, history.Select(x => x.Sip));
            Assert.Equal(new string('F', 65) + "..", history[0].Fabricante);
        }

        private static TEST_COVID Test(string colegiado, string sip, string fabricante)
        {
            return new TEST_COVID("001", "Farmacia Central", sip, "Ana Colegiada", colegiado, new DateTime(2027, 3, 1), "Negativo", fabricante);
        }
    }
}
