/*
 * Gives each test a fresh, shared starting state: Reset truncates every table of the central MySQL
 * database named by the "syvodex_web_pro" connection string, deletes the local database file under
 * the app's base path, then calls Tools.DatabaseInstalled. Central adds entity rows through the EF
 * context and saves them together. SignedIn seeds a member, a pharmacy and their link through
 * Central, then signs the member in through Tools. The tests call Reset from their constructors,
 * before any seeding.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Xunit;

// The tests share the central database and the local file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaldaVel.Tests
{
    /// <summary>
    /// Empties the central database and the local file, and puts in the rows a test needs, through
    /// the app's own settings and contexts.
    /// </summary>
    public static class TestData
    {
        public const int Member = 4021;
        public const int Pharmacy = 7001;
        public const string Password = "clave-4021";

        public static void Reset()
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["syvodex_web_pro"].ConnectionString))
            {
                connection.Open();
                // The names are collected first and truncated only after the reader is disposed,
                // because a MySQL connection cannot run another command while a reader is open on
                // it.
                var tables = new List<string>();
                using (var command = new MySqlCommand("SHOW TABLES", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Add(reader.GetString(0));
                    }
                }
                foreach (string table in tables)
                {
                    // Backticks quote the name as a MySQL identifier.
                    new MySqlCommand("TRUNCATE TABLE `" + table + "`", connection).ExecuteNonQuery();
                }
            }
            Tools.SetDirectory();
            string local = Path.Combine(Tools.getBasePath(), Constants.FolderSqlite, Tools.LocalDatabaseFile);
            // The file is deleted only when it exists, so a missing file is no error.
            if (File.Exists(local))
            {
                File.Delete(local);
            }
            Tools.DatabaseInstalled();
        }

        public static void Central(params object[] rows)
        {
            using (var db = new syvodex_web_prodEntities())
            {
                foreach (object row in rows)
                {
                    // Set(Type) chooses the entity set from each row's runtime type, so one call
                    // can fill several tables, all saved in a single SaveChanges.
                    db.Set(row.GetType()).Add(row);
                }
                db.SaveChanges();
            }
        }

        public static CONTACTOS_NAVISION MemberRow()
        {
            // The password is stored through Tools.Encrypt.
            return new CONTACTOS_NAVISION { idContactoNavision = Member, pass = Tools.Encrypt(Password), pin = "1234", nombre = "Ana Colegiada", subtipo = "Colegiado", telefono = "960000001", email = "ana@farmacia.example", mobilePhone = "600000001" };
        }

        /// <summary>
        /// A member of a pharmacy, signed in on this machine as the start-up routing leaves it.
        /// </summary>
        public static L_USUARIOS SignedIn()
        {
            Central(MemberRow(),
                new CONTACTOS_NAVISION { idContactoNavision = Pharmacy, nombre = "Farmacia Central", subtipo = "Farmacia", telefono = "960000002", email = "central@farmacia.example", telefonoADSL = "960000003", numAdmADSL = "ADM-1", almacen = "Valencia" },
                new COLEGIADOS_FARMACIAS { id = 1, Colegiado = Member.ToString(), Farmacia = Pharmacy.ToString() });
            CONTACTOS_NAVISION member;
            // The saved member is read back in a fresh context, then passed through parseUsuario
            // and ActivateUser.
            using (var db = new syvodex_web_prodEntities())
            {
                member = db.CONTACTOS_NAVISION.Find(Member);
            }
            Tools.ActivateUser(Tools.parseUsuario(member));
            return Tools.GetLoggedUser();
        }
    }
}
