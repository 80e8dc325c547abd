using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Resources;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace CaldaVel.Utils
{
    /// <summary>
    /// Helpers shared by the screens: the signed-in member, the local copies of the central data
    /// and the small text and control helpers.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Name of the local SQLite file inside Constants.FolderSqlite, as App.config names it.
        /// </summary>
        public const string LocalDatabaseFile = "COFALOCAL.db";

        /// <summary>
        /// The schema of the local tables, embedded beside the local model.
        /// </summary>
        private const string LocalSchemaResource = "Models.local.COFALOCAL.sql";

        /// <summary>
        /// The single L_SYSTEM row that holds the last FAQ update and the sync flags.
        /// </summary>
        private const long SystemRowId = 1;

        #region Controles
        public static string getLabel(Label label)
        {
            return label.Content == null ? "" : label.Content.ToString();
        }

        public static void makeTBoxRed(TextBox textBox)
        {
            textBox.BorderBrush = Brushes.Red;
        }

        public static void deleteTBoxRed(TextBox textBox)
        {
            textBox.ClearValue(Control.BorderBrushProperty);
        }

        public static void makeDateRed(DateTimePicker picker)
        {
            picker.BorderBrush = Brushes.Red;
        }

        public static void deleteDateRed(DateTimePicker picker)
        {
            picker.ClearValue(Control.BorderBrushProperty);
        }

        /// <summary>
        /// Height of the screen's work area; the open main window takes all of it.
        /// </summary>
        public static double getTotalHeight()
        {
            return SystemParameters.WorkArea.Height;
        }
        #endregion

        #region Textos
        /// <summary>
        /// Cuts a text to max characters for the narrow grid columns, marking the cut with "...".
        /// </summary>
        public static string ToShort(string text, int max)
        {
            if (text == null || text.Length <= max)
            {
                return text;
            }
            return text.Substring(0, max) + "...";
        }

        /// <summary>
        /// Plain text of an HTML fragment: line breaks kept, tags dropped, entities decoded.
        /// </summary>
        public static string noHTML(string html)
        {
            if (html == null)
            {
                return "";
            }
            string text = Regex.Replace(html, @"<br\s*/?>|</p>", Environment.NewLine, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }

        /// <summary>
        /// A mail header value as an RFC 2047 UTF-8 encoded word when it holds non-ASCII text.
        /// </summary>
        public static string toUTF8(string text)
        {
            if (text == null || text.All(c => c < 128))
            {
                return text;
            }
            return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
        }

        /// <summary>
        /// Password form kept in CONTACTOS_NAVISION.pass and L_USUARIOS.pass: HMAC-SHA256 keyed
        /// with Constants.PrivateKey, in Base64.
        /// </summary>
        public static string Encrypt(string text)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Constants.PrivateKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
            }
        }

        public static string getIP()
        {
            try
            {
                IPAddress address = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? "" : address.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region Base de datos local
        /// <summary>
        /// The program's folder, ending in a separator.
        /// </summary>
        public static string getBasePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private static string localFolder()
        {
            return Path.Combine(getBasePath(), Constants.FolderSqlite);
        }

        /// <summary>
        /// Creates the local SQLite file from the shipped schema when it is missing.
        /// </summary>
        public static void DatabaseInstalled()
        {
            string file = Path.Combine(localFolder(), LocalDatabaseFile);
            if (File.Exists(file))
            {
                return;
            }
            Directory.CreateDirectory(localFolder());
            string schema;
            using (var reader = new StreamReader(typeof(Tools).Assembly.GetManifestResourceStream(LocalSchemaResource)))
            {
                schema = reader.ReadToEnd();
            }
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = new SQLiteCommand(schema, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Points |DataDirectory| of the local connection string at the SqLite folder.
        /// </summary>
        public static void SetDirectory()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", localFolder());
        }

        /// <summary>
        /// The local user marked as logged in, or null when nobody is.
        /// </summary>
        public static L_USUARIOS GetLoggedUser()
        {
            using (var db = new COFALOCALEntities())
            {
                return db.L_USUARIOS.Where(x => x.isLoggued == true).FirstOrDefault();
            }
        }

        public static L_USUARIOS getUserInfo()
        {
            return GetLoggedUser();
        }

        public static void ActivateUser(L_USUARIOS user)
        {
            using (var db = new COFALOCALEntities())
            {
                ActivateUser(user, db);
            }
        }

        /// <summary>
        /// Makes user the only one logged in on the local database, adding it when this machine
        /// has no copy yet, or refreshing the copy from the given values.
        /// </summary>
        public static void ActivateUser(L_USUARIOS user, COFALOCALEntities db)
        {
            foreach (L_USUARIOS other in db.L_USUARIOS.Where(x => x.isLoggued == true && x.idContactoNavision != user.idContactoNavision).ToList())
            {
                other.isLoggued = false;
            }
            user.isLoggued = true;
            upsert(db, db.L_USUARIOS, user, user.idContactoNavision);
            db.SaveChanges();
        }

        /// <summary>
        /// Nobody stays logged in, so the next start asks for the sign-in again.
        /// </summary>
        public static void Logout()
        {
            using (var db = new COFALOCALEntities())
            {
                foreach (L_USUARIOS user in db.L_USUARIOS.Where(x => x.isLoggued == true).ToList())
                {
                    user.isLoggued = false;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Local copy of a central member; the pharmacy is the newest one the member is linked to.
        /// </summary>
        public static L_USUARIOS parseUsuario(CONTACTOS_NAVISION contacto)
        {
            string colegiado = contacto.idContactoNavision.ToString();
            COLEGIADOS_FARMACIAS farmacia;
            using (var db = new syvodex_web_prodEntities())
            {
                farmacia = db.COLEGIADOS_FARMACIAS.Where(x => x.Colegiado == colegiado).OrderByDescending(x => x.id).FirstOrDefault();
            }
            return new L_USUARIOS
            {
                idContactoNavision = contacto.idContactoNavision,
                nombre = contacto.nombre,
                pin = contacto.pin,
                pass = contacto.pass,
                email = contacto.email,
                telefono = contacto.telefono,
                movil = contacto.mobilePhone,
                direccion = contacto.direccion,
                ciudad = contacto.ciudad,
                telefonoADSL = contacto.telefonoADSL,
                nAdminADSL = contacto.numAdmADSL,
                idFarmaciaUser = farmacia == null ? null : farmacia.Farmacia
            };
        }

        /// <summary>
        /// The logged member's pharmacy number, "" when there is none.
        /// </summary>
        public static string getFarmacia()
        {
            L_USUARIOS user = GetLoggedUser();
            return user == null || user.idFarmaciaUser == null ? "" : user.idFarmaciaUser;
        }

        /// <summary>
        /// The local request products, first refreshed from the central ones when the central
        /// database answers, so the history dialog finds a product added after the first sync.
        /// </summary>
        public static List<L_PETICIONES_PRODUCTOS> getProducts()
        {
            if (OKConnection())
            {
                trySync(() =>
                {
                    using (var dbP = new syvodex_web_prodEntities())
                    using (var db = new COFALOCALEntities())
                    {
                        upsertProducts(db, dbP.PETICIONES_PRODUCTOS.ToList());
                        db.SaveChanges();
                    }
                });
            }
            using (var db = new COFALOCALEntities())
            {
                return db.L_PETICIONES_PRODUCTOS.ToList();
            }
        }

        /// <summary>
        /// The id the next local question takes until the central one replaces it.
        /// </summary>
        public static long maxCONSULTAS_DUDAS()
        {
            using (var db = new COFALOCALEntities())
            {
                return (db.L_CONSULTAS_DUDAS.Max(x => (long?)x.idConsulta) ?? 0) + 1;
            }
        }

        public static long maxCONSULTAS_DISPENSACION()
        {
            using (var db = new COFALOCALEntities())
            {
                return (db.L_CONSULTAS_DISPENSACION.Max(x => (long?)x.idConsulta) ?? 0) + 1;
            }
        }
        #endregion

        #region Base de datos central
        /// <summary>
        /// Whether the central database answers.
        /// </summary>
        public static bool OKConnection()
        {
            try
            {
                using (var db = new syvodex_web_prodEntities())
                {
                    db.Database.Connection.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The central row of a pharmacy, whose number is its contact id.
        /// </summary>
        public static CONTACTOS_NAVISION thisFarmacia(int numFarmacia)
        {
            using (var db = new syvodex_web_prodEntities())
            {
                return db.CONTACTOS_NAVISION.Where(x => x.idContactoNavision == numFarmacia).FirstOrDefault();
            }
        }

        /// <summary>
        /// Records the member's access time with this program on the central row.
        /// </summary>
        public static void UpdateDate(int idContactoNavision)
        {
            updateContacto(idContactoNavision, x => x.fechaAccesoSyvodexWin = DateTime.Now);
        }

        /// <summary>
        /// Records the running version on the member's central row.
        /// </summary>
        public static void sendMyVersion(int idContactoNavision)
        {
            updateContacto(idContactoNavision, x => x.SyvodexWIN_Version = Updater.getThisVersion());
        }

        private static void updateContacto(int idContactoNavision, Action<CONTACTOS_NAVISION> change)
        {
            try
            {
                using (var db = new syvodex_web_prodEntities())
                {
                    CONTACTOS_NAVISION contacto = db.CONTACTOS_NAVISION.Where(x => x.idContactoNavision == idContactoNavision).FirstOrDefault();
                    if (contacto != null)
                    {
                        change(contacto);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Days of catalogue changes shown, from the general settings row; 3 when it is missing.
        /// </summary>
        public static int GetDaysChangesNomenclator()
        {
            using (var db = new syvodex_web_prodEntities())
            {
                C_COFAWIN_VARS vars = db.C_COFAWIN_VARS.Where(x => x.id == 1).FirstOrDefault();
                return vars != null && vars.Nomenclator_Dias_Notificaciones != null ? vars.Nomenclator_Dias_Notificaciones.Value : 3;
            }
        }

        /// <summary>
        /// The live questions of a category, in their order; null when the central database
        /// cannot be read.
        /// </summary>
        public static List<PREGUNTAS_FRECUENTES> obtainPreguntasFrecuentesFromMysql(int categoria)
        {
            try
            {
                using (var db = new syvodex_web_prodEntities())
                {
                    return db.PREGUNTAS_FRECUENTES.Where(x => x.idCategoria == categoria && x.softDelete != true).OrderBy(x => x.orden).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                return null;
            }
        }

        /// <summary>
        /// Replaces the local FAQ copy with the given questions when they differ from it. Returns
        /// whether it changed.
        /// </summary>
        public static bool UpdatePreguntasFrecuentes(List<PREGUNTAS_FRECUENTES> preguntas)
        {
            if (preguntas == null)
            {
                return false;
            }
            using (var db = new COFALOCALEntities())
            {
                List<L_PREGUNTAS_FRECUENTES> local = db.L_PREGUNTAS_FRECUENTES.OrderBy(x => x.idPreguntaFrecuente).ToList();
                List<PREGUNTAS_FRECUENTES> central = preguntas.OrderBy(x => x.idPreguntaFrecuente).ToList();
                bool same = local.Count == central.Count && local.Zip(central, (l, c) =>
                    l.idPreguntaFrecuente == c.idPreguntaFrecuente && l.pregunta == c.pregunta && l.respuesta == c.respuesta && l.orden == c.orden).All(x => x);
                if (same)
                {
                    return false;
                }
                db.L_PREGUNTAS_FRECUENTES.RemoveRange(local);
                db.L_PREGUNTAS_FRECUENTES.AddRange(central.Select(c => new L_PREGUNTAS_FRECUENTES
                {
                    idPreguntaFrecuente = c.idPreguntaFrecuente,
                    pregunta = c.pregunta,
                    respuesta = c.respuesta,
                    orden = c.orden
                }));
                db.SaveChanges();
                return true;
            }
        }
        #endregion

        #region Sincronización
        private static L_SYSTEM systemRow(COFALOCALEntities db)
        {
            L_SYSTEM system = db.L_SYSTEM.Find(SystemRowId);
            if (system == null)
            {
                system = db.L_SYSTEM.Add(new L_SYSTEM { id = SystemRowId });
            }
            return system;
        }

        private static void setSystem(Action<L_SYSTEM> change)
        {
            using (var db = new COFALOCALEntities())
            {
                change(systemRow(db));
                db.SaveChanges();
            }
        }

        private static bool isUpdated(Func<L_SYSTEM, long?> flag)
        {
            using (var db = new COFALOCALEntities())
            {
                L_SYSTEM system = db.L_SYSTEM.Find(SystemRowId);
                return system != null && flag(system) == 1;
            }
        }

        public static void InsertLastUpdate()
        {
            setSystem(x => x.lastUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
        }

        /// <summary>
        /// The history is copied from the central database once, until its flag says so.
        /// </summary>
        public static bool DoUpdateDudas()
        {
            return !isUpdated(x => x.dudasUpdated);
        }

        public static bool DoUpdateDispensacion()
        {
            return !isUpdated(x => x.dispensacionesUpdated);
        }

        public static bool DoUpdatePeticiones()
        {
            return !isUpdated(x => x.peticionesUpdated);
        }

        public static void DudasUpdatedToYes()
        {
            setSystem(x => x.dudasUpdated = 1);
        }

        public static void DispensacionesUpdatedToYes()
        {
            setSystem(x => x.dispensacionesUpdated = 1);
        }

        public static void PeticionesUpdatedToYes()
        {
            setSystem(x => x.peticionesUpdated = 1);
        }

        /// <summary>
        /// Adds the row to the local set, or refreshes the local row with the same key from it.
        /// </summary>
        private static void upsert<T>(COFALOCALEntities db, DbSet<T> set, T row, params object[] key) where T : class
        {
            T local = set.Find(key);
            if (local == null)
            {
                set.Add(row);
            }
            else
            {
                db.Entry(local).CurrentValues.SetValues(row);
            }
        }

        private static void upsertProducts(COFALOCALEntities db, List<PETICIONES_PRODUCTOS> productos)
        {
            foreach (PETICIONES_PRODUCTOS p in productos)
            {
                upsert(db, db.L_PETICIONES_PRODUCTOS, new L_PETICIONES_PRODUCTOS { id = p.id, numArticulo = p.numArticulo, desc = p.desc }, (long)p.id);
            }
        }

        /// <summary>
        /// Runs one copy of central rows into the local tables; false, and logged, when it fails.
        /// </summary>
        private static bool trySync(Action copy)
        {
            try
            {
                copy();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies the pharmacy's central questions and incidents into the local history.
        /// </summary>
        public static bool ConsultasSync()
        {
            return trySync(() =>
            {
                string farmacia = getFarmacia();
                List<CONSULTAS_DUDAS> central;
                using (var dbP = new syvodex_web_prodEntities())
                {
                    central = dbP.CONSULTAS_DUDAS.Where(x => x.numFarmacia == farmacia).ToList();
                }
                using (var db = new COFALOCALEntities())
                {
                    foreach (CONSULTAS_DUDAS c in central)
                    {
                        upsert(db, db.L_CONSULTAS_DUDAS, new L_CONSULTAS_DUDAS
                        {
                            idConsulta = c.idConsulta,
                            numFarmacia = c.numFarmacia,
                            nombreFarmacia = c.nombreFarmacia,
                            telefono = c.telefono,
                            email = c.email,
                            movil = c.movil,
                            nombre = c.nombre,
                            consulta = c.consulta,
                            fecha = c.fecha,
                            isSended = c.isSended == true,
                            telefonoADSL = c.tfnoADSL,
                            nAdminADSL = c.numAdminADSL,
                            tipoConsulta = c.tipoDeConsulta
                        }, (long)c.idConsulta);
                    }
                    db.SaveChanges();
                }
            });
        }

        public static bool DispensacionesSync()
        {
            return trySync(() =>
            {
                string farmacia = getFarmacia();
                List<CONSULTAS_DISPENSACION> central;
                using (var dbP = new syvodex_web_prodEntities())
                {
                    central = dbP.CONSULTAS_DISPENSACION.Where(x => x.numFarmacia == farmacia).ToList();
                }
                using (var db = new COFALOCALEntities())
                {
                    foreach (CONSULTAS_DISPENSACION c in central)
                    {
                        upsert(db, db.L_CONSULTAS_DISPENSACION, new L_CONSULTAS_DISPENSACION
                        {
                            idConsulta = c.idConsulta,
                            numFarmacia = c.numFarmacia,
                            nombreFarmacia = c.nombreFarmacia,
                            telefono = c.telefono,
                            email = c.email,
                            movil = c.movil,
                            nombre = c.nombre,
                            consulta = c.consulta,
                            fecha = c.fecha,
                            sip = c.sip,
                            codigoProducto = c.codigoProducto,
                            comprobadaDispensacion = c.comprobadaDispensacion == true,
                            fechaHoraDispensacion = c.fechaHoraDispensacion,
                            isSended = c.isSended == true
                        }, (long)c.idConsulta);
                    }
                    db.SaveChanges();
                }
            });
        }

        private static int farmaciaNumber()
        {
            return Parse.parseInt(getFarmacia());
        }

        /// <summary>
        /// Copies the pharmacy's central request headers into the local history.
        /// </summary>
        public static bool PeticionesSync()
        {
            return trySync(() =>
            {
                int farmacia = farmaciaNumber();
                List<PETICIONES_CABECERA> central;
                using (var dbP = new syvodex_web_prodEntities())
                {
                    central = dbP.PETICIONES_CABECERA.Where(x => x.contacto_Navision == farmacia).ToList();
                }
                using (var db = new COFALOCALEntities())
                {
                    foreach (PETICIONES_CABECERA c in central)
                    {
                        upsert(db, db.L_PETICIONES_CABECERA, new L_PETICIONES_CABECERA
                        {
                            idPeticion = c.idPeticion,
                            contacto_Navision = c.contacto_Navision,
                            fechaPeticion = c.fechaPeticion,
                            isSended = c.isSended,
                            almacen = c.almacen
                        }, (long)c.idPeticion);
                    }
                    db.SaveChanges();
                }
            });
        }

        /// <summary>
        /// Copies the lines of the pharmacy's central requests, and the products they name, into
        /// the local tables the history dialog reads.
        /// </summary>
        public static bool PeticionesLineasSync()
        {
            return trySync(() =>
            {
                int farmacia = farmaciaNumber();
                List<PETICIONES_LINEAS> lineas = new List<PETICIONES_LINEAS>();
                List<PETICIONES_PRODUCTOS> productos;
                using (var dbP = new syvodex_web_prodEntities())
                {
                    foreach (int idPeticion in dbP.PETICIONES_CABECERA.Where(x => x.contacto_Navision == farmacia).Select(x => x.idPeticion).ToList())
                    {
                        lineas.AddRange(dbP.PETICIONES_LINEAS.Where(x => x.idPeticion == idPeticion).ToList());
                    }
                    productos = dbP.PETICIONES_PRODUCTOS.ToList();
                }
                using (var db = new COFALOCALEntities())
                {
                    upsertProducts(db, productos);
                    foreach (PETICIONES_LINEAS l in lineas)
                    {
                        upsert(db, db.L_PETICIONES_LINEAS, new L_PETICIONES_LINEAS { idPeticion = l.idPeticion, idProducto = l.idProducto, cantidad = l.cantidad }, (long)l.idPeticion, (long)l.idProducto);
                    }
                    db.SaveChanges();
                }
            });
        }
        #endregion

        #region Avisos
        /// <summary>
        /// Sends an alert through Exchange 2010, or WebDAV on Exchange 2003 when that fails. Their
        /// failures are logged with Logger.Log(Exception), which sends nothing, so a failed alert
        /// does not raise another.
        /// </summary>
        public static bool SendNBEmail(string from, string text, string to)
        {
            string subject = Software.NameProduct + " " + from;
            List<string> toList = new List<string> { to };
            return Mail.createMailSend2010(subject, text, toList) || Mail.createMailSend2003(subject, text, toList);
        }
        #endregion
    }
}
