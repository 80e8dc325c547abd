/*
 * Tests the update check and the FAQ refresh against central rows that TestData.Central adds.
 * Every test starts with a reset, a signed-in member and the es-ES culture. IsTester decides
 * whether testMode releases count: only a tester row with softDelete false makes the member a
 * tester. A tester with no test build gets the newest stable release. The FAQ refresh copies the
 * live questions of the requested category into the local table. It reports true only when the
 * local copy changed.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// The update check of Main (running version 1.0) and the FAQ refresh of the
    /// Dudas button.
    /// </summary>
    public class UpdateAndFaqTests
    {
        public UpdateAndFaqTests()
        {
            TestData.Reset();
            TestData.SignedIn();
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        }

        /// <summary>
        /// The link joins the float with string concatenation, which uses the current culture, so
        /// under es-ES 1.2f is written with a comma.
        /// </summary>
        private static C_COFAWIN release(int id, float version, bool testMode)
        {
            return new C_COFAWIN { id = id, Version = version, testMode = testMode, link = "http://127.0.0.1/CaldaVel_" + version + ".exe" };
        }

        [Fact]
        public void UpdateCheckOffersTheNewestStableRelease()
        {
            // The expected offer is the row with the higher id (1.2), not the one with the higher
            // version number (1.5).
            TestData.Central(release(1, 1.5f, false), release(2, 1.2f, false));

            C_COFAWIN newVersion = Updater.NewVersionForMe(Updater.IsTester());

            Assert.Equal(1.2f, newVersion.Version);
            Assert.Equal("http://127.0.0.1/CaldaVel_1,2.exe", newVersion.link);
            // The running version "1.0" reads as 1.0 where the decimal separator is a dot too.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // The running version "1.0" has to parse the same way under en-US as under es-ES.
            Assert.Equal(1.2f, Updater.NewVersionForMe(Updater.IsTester()).Version);
        }

        [Fact]
        public void ANewCentralDatabaseHoldsThisReleaseSoNoUpdateIsOffered()
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["syvodex_web_pro"].ConnectionString))
            {
                // Loads the shipped central script; the test expects its release data to offer
                // nothing beyond the running version.
                new MySqlScript(connection, File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "syvodex_web_pro.sql"))).Execute();
            }
            Assert.Null(Updater.NewVersionForMe(Updater.IsTester()));
            // With no test build at all, no update is needed either.
            Assert.False(Updater.NeedUpdateSoftwareSyvodex());
        }

        [Fact]
        public void TestBuildsReachOnlyActiveTesters()
        {
            // The tester row is soft-deleted, so the 2.0 test build is ignored, and stable 1.0 is
            // no newer than the running 1.0.
            TestData.Central(release(1, 1.0f, false), release(2, 2.0f, true), new C_COFAWIN_TESTERS { id = 1, colegiado = TestData.Member, softDelete = true });
            Assert.False(Updater.IsTester());
            Assert.Null(Updater.NewVersionForMe(Updater.IsTester()));

            // Central adds to the rows already seeded, since the 2.0 release is still found
            // afterwards.
            TestData.Central(new C_COFAWIN_TESTERS { id = 2, colegiado = TestData.Member, softDelete = false });
            Assert.True(Updater.IsTester());
            Assert.Equal(2.0f, Updater.NewVersionForMe(Updater.IsTester()).Version);
        }

        [Fact]
        public void TesterWithoutTestBuildFallsBackToStable()
        {
            TestData.Central(release(1, 1.5f, false), new C_COFAWIN_TESTERS { id = 1, colegiado = TestData.Member });
            Assert.Equal(1.5f, Updater.NewVersionForMe(true).Version);
        }

        [Fact]
        public void FaqRefreshCopiesTheLiveQuestionsOfTheCategoryWhenTheyChange()
        {
            // Only row 1 is live and in the category; row 2 is soft-deleted and row 3 belongs to
            // another category.
            TestData.Central(
                new PREGUNTAS_FRECUENTES { idPreguntaFrecuente = 1, pregunta = "<b>¿Horario?</b>", respuesta = "De 9 a 14&nbsp;h<br/>y de 17 a 20 h", orden = 2, idCategoria = Constants.CategoriaGeneralidades },
                new PREGUNTAS_FRECUENTES { idPreguntaFrecuente = 2, pregunta = "Borrada", respuesta = "-", orden = 1, idCategoria = Constants.CategoriaGeneralidades, softDelete = true },
                new PREGUNTAS_FRECUENTES { idPreguntaFrecuente = 3, pregunta = "Otra categoría", respuesta = "-", orden = 1, idCategoria = 3 });

            Assert.True(Tools.UpdatePreguntasFrecuentes(Tools.obtainPreguntasFrecuentesFromMysql(5)));
            // InsertLastUpdate stamps lastUpdate on the single L_SYSTEM row.
            Tools.InsertLastUpdate();

            var db = new COFALOCALEntities();
            L_PREGUNTAS_FRECUENTES local = db.L_PREGUNTAS_FRECUENTES.Single();
            Assert.Equal(1, local.idPreguntaFrecuente);
            // noHTML drops tags, turns &nbsp; into a no-break space and turns <br/> into a
            // newline.
            Assert.Equal("¿Horario?", Tools.noHTML(local.pregunta));
            Assert.Equal("De 9 a 14\u00a0h" + System.Environment.NewLine + "y de 17 a 20 h", Tools.noHTML(local.respuesta));
            Assert.NotNull(db.L_SYSTEM.Single().lastUpdate);

            // A second refresh with unchanged central rows reports no change, and an edited answer
            // makes it report true again.
            Assert.False(Tools.UpdatePreguntasFrecuentes(Tools.obtainPreguntasFrecuentesFromMysql(5)));
            using (var central = new syvodex_web_prodEntities())
            {
                central.PREGUNTAS_FRECUENTES.Find(1).respuesta = "Cerrado";
                central.SaveChanges();
            }
            Assert.True(Tools.UpdatePreguntasFrecuentes(Tools.obtainPreguntasFrecuentesFromMysql(5)));
            Assert.Equal("Cerrado", new COFALOCALEntities().L_PREGUNTAS_FRECUENTES.Single().respuesta);
        }
    }
}
