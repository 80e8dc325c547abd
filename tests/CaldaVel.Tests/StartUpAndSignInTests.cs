/*
 * Tests that walk through start-up, sign-in and sign-out as the screens do, against the local
 * database (COFALOCALEntities) and the central MySQL one (syvodex_web_prodEntities). The
 * remembered member is the local L_USUARIOS row flagged isLoggued. ActivateUser sets that flag,
 * Logout clears it, and GetLoggedUser reads it. Online sign-in matches the encrypted password, the
 * id and subtipo "Colegiado" in the central table. Offline sign-in matches the encrypted password
 * and the pin in the local table.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// Start-up routing (MainWindow), sign-in and sign-out (Login, Main), and what
    /// Main reports of the member.
    /// </summary>
    public class StartUpAndSignInTests
    {
        public StartUpAndSignInTests()
        {
            // xUnit builds a new instance for every test, so Reset runs before each one and no
            // test sees rows left by another.
            TestData.Reset();
        }

        /// <summary>
        /// Gives the first flagged row or null; tests that need exactly one flagged row use Single
        /// instead.
        /// </summary>
        private static L_USUARIOS rememberedUser(COFALOCALEntities db)
        {
            return db.L_USUARIOS.Where(x => x.isLoggued == true).FirstOrDefault();
        }

        [Fact]
        public void StartUpSendsARememberedMemberToMainAndAnyoneElseToLogin()
        {
            // Start-up needs the local file and a live connection, and after Reset nobody is
            // remembered yet.
            Assert.True(File.Exists(Path.Combine(Tools.getBasePath(), Constants.FolderSqlite, Tools.LocalDatabaseFile)));
            Assert.True(Tools.OKConnection());
            Assert.Null(rememberedUser(new COFALOCALEntities()));

            // This follows the start-up path: read the remembered local row, fetch its central
            // contact by id, then rebuild and reactivate it with parseUsuario.
            TestData.SignedIn();
            L_USUARIOS usuario = rememberedUser(new COFALOCALEntities());
            CONTACTOS_NAVISION user;
            using (var syvodex = new syvodex_web_prodEntities())
            {
                user = syvodex.CONTACTOS_NAVISION.Where(x => x.idContactoNavision == usuario.idContactoNavision).FirstOrDefault();
            }
            Tools.ActivateUser(Tools.parseUsuario(user));

            var db = new COFALOCALEntities();
            Assert.Equal(TestData.Member, db.L_USUARIOS.Single(x => x.isLoggued == true).idContactoNavision);
            // getFarmacia gives the pharmacy id as a string.
            Assert.Equal(TestData.Pharmacy.ToString(), Tools.getFarmacia());
        }

        [Fact]
        public void DatabaseInstalledKeepsAnExistingLocalFile()
        {
            TestData.SignedIn();
            // Calling this when the local file already exists must keep its rows, so the signed-in
            // member is still found.
            Tools.DatabaseInstalled();
            Assert.NotNull(Tools.GetLoggedUser());
        }

        [Fact]
        public void SignInOnlineKeepsALocalCopyAndRecordsTheAccess()
        {
            TestData.Central(TestData.MemberRow());
            var syvodexEntityLocal = new COFALOCALEntities();
            // Stored passwords are compared in their encrypted form, so the typed password is
            // encrypted before the query.
            string pass = Tools.Encrypt(TestData.Password);
            int userID = Parse.parseInt(TestData.Member.ToString());

            CONTACTOS_NAVISION loginUsr;
            using (var syvodex = new syvodex_web_prodEntities())
            {
                loginUsr = syvodex.CONTACTOS_NAVISION.Where(x => x.pass == pass && x.idContactoNavision == userID && x.subtipo.Equals("Colegiado")).FirstOrDefault();
            }
            Assert.NotNull(loginUsr);
            // No local copy exists before the first online sign-in, so the test adds one with the
            // flag set.
            Assert.Null(syvodexEntityLocal.L_USUARIOS.Where(x => x.pass == pass && x.idContactoNavision == userID).FirstOrDefault());
            L_USUARIOS newUser = Tools.parseUsuario(loginUsr);
            newUser.isLoggued = true;
            syvodexEntityLocal.L_USUARIOS.Add(newUser);
            syvodexEntityLocal.SaveChanges();
            // UpdateDate writes the access time on the central contact, and fechaAccesoSyvodexWin
            // is checked below.
            Tools.UpdateDate(loginUsr.idContactoNavision);

            Assert.Equal("Ana Colegiada", Tools.GetLoggedUser().nombre);
            using (var syvodex = new syvodex_web_prodEntities())
            {
                Assert.NotNull(syvodex.CONTACTOS_NAVISION.Find(TestData.Member).fechaAccesoSyvodexWin);
            }
        }

        /// <summary>
        /// Each case breaks one condition of the query: a wrong password with the right subtipo, or
        /// the right password with subtipo "Farmacia".
        /// </summary>
        [Theory]
        [InlineData("otra-clave", "Colegiado")]
        [InlineData(TestData.Password, "Farmacia")]
        public void SignInRefusesAWrongPasswordOrAContactThatIsNoMember(string password, string subtipo)
        {
            CONTACTOS_NAVISION contacto = TestData.MemberRow();
            contacto.subtipo = subtipo;
            TestData.Central(contacto);
            string pass = Tools.Encrypt(password);
            using (var syvodex = new syvodex_web_prodEntities())
            {
                Assert.Null(syvodex.CONTACTOS_NAVISION.Where(x => x.pass == pass && x.idContactoNavision == TestData.Member && x.subtipo.Equals("Colegiado")).FirstOrDefault());
            }
        }

        [Fact]
        public void OfflineSignInMatchesPinAndPasswordAndSignOutForgetsTheMember()
        {
            TestData.SignedIn();
            // Logout clears only the flag, since the row is still found by its pin below.
            Tools.Logout();
            Assert.Null(Tools.GetLoggedUser());

            var syvodexEntityLocal = new COFALOCALEntities();
            string pass = Tools.Encrypt(TestData.Password);
            Assert.Null(syvodexEntityLocal.L_USUARIOS.Where(x => x.pass == pass && x.pin == "9999").FirstOrDefault());
            L_USUARIOS user = syvodexEntityLocal.L_USUARIOS.Where(x => x.pass == pass && x.pin == "1234").FirstOrDefault();
            Tools.ActivateUser(user, syvodexEntityLocal);
            Assert.Equal(TestData.Member, Tools.GetLoggedUser().idContactoNavision);
        }

        [Fact]
        public void SigningInAnotherMemberSignsOutTheFirst()
        {
            TestData.SignedIn();
            // The new user is not in the local table yet, and the test expects it to be added (two
            // rows in all) and to become the only flagged row.
            Tools.ActivateUser(new L_USUARIOS { idContactoNavision = 5000, nombre = "Otro", pass = Tools.Encrypt("x"), pin = "5000" });

            var db = new COFALOCALEntities();
            Assert.Equal(5000, db.L_USUARIOS.Single(x => x.isLoggued == true).idContactoNavision);
            Assert.Equal(2, db.L_USUARIOS.Count());
        }

        [Fact]
        public void PasswordFormIsKeyedAndStable()
        {
            // Encrypt must give the same output for the same input, different output for a
            // different input, and never contain the plain text.
            string once = Tools.Encrypt(TestData.Password);
            Assert.Equal(once, Tools.Encrypt(TestData.Password));
            Assert.NotEqual(once, Tools.Encrypt("clave-4022"));
            Assert.DoesNotContain(TestData.Password, once);
        }

        [Fact]
        public void MainReportsTheRunningVersionOfTheSignedInMember()
        {
            // sendMyVersion runs under the comma-decimal culture and must still store 1.0.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            L_USUARIOS userLogged = TestData.SignedIn();
            Tools.sendMyVersion(System.Convert.ToInt32(userLogged.idContactoNavision));
            using (var syvodex = new syvodex_web_prodEntities())
            {
                Assert.Equal(1.0f, syvodex.CONTACTOS_NAVISION.Find(TestData.Member).SyvodexWIN_Version);
            }
            Assert.Equal("Ana Colegiada", Tools.GetLoggedUser().nombre);
        }
    }
}
