/*
 * Reads products, product categories, price changes, COVID tests, test types and testers from
 * MySQL into lists, inserts COVID test records, and looks up the latest client release row. Each
 * reader builds a new MySqlConnection from the shared connectionString, opens it, runs one
 * command, maps each row into a new object by column name (mostly via nameof of the target
 * property), closes the connection and returns the result. Because columns are found by property
 * name, renaming a property or changing an SQL alias breaks the lookup at run time. On failure
 * most readers dispose the connection and rethrow. InsertTestCovid returns false instead, and
 * GetLatestVersionForMe_old returns whatever it had filled.
 */
using CaldaVel.DTO;
using CaldaVel.Models.DTOs;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace CaldaVel.Models.Query {
    /// <summary>
    /// Data access for the client, using raw MySqlClient queries against one configured connection
    /// string; every method opens its own connection and reads the whole result into a list.
    /// </summary>
    public class MySQLConnectionByQuery {

        #region ConnectionString

        /// <summary>
        /// Every method in this class builds its connection from this one string, the config entry
        /// named syvodex_web_pro.
        /// </summary>
        private string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["syvodex_web_pro"].ConnectionString;
        #endregion ConnectionString

        #region Productos

        /// <summary>
        /// Returns every PRODUCTOS row sorted by nombre ascending, and an empty table yields an
        /// empty list. Any failure in opening, reading or converting disposes the connection and
        /// reaches the caller as an exception.
        /// </summary>
        public List<PRODUCTOS> ChargeProductos() {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<PRODUCTOS>();
            try
            {

                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    // LEFT(..., 256) trims problemasSuministroObservaciones to its first 256
                    // characters on the server. The AS alias keeps the column name equal to the
                    // property name that the reader looks up below.
                    command.CommandText = "SELECT  `idProducto`,  `nombre`,  `idCategoria`,  `codpresfarma`,  `descripcionpf`,  `codesp`, `descripcionprod`,  `descripcion2`,  `preciofacturacion`,  `precioreferencia`,  `pvpiva`,  `preciomenoroficial`,  `preciomenorajustado`,  `preciobajo`, `situacion`,  `distribucioncomercial`,  `desc_pfarma`,  `descripcion`,  `preciomaximofinanciacion`, `financiacion`,  `aportacion`,  `visado`,  `caducidadendias`,  `formafarmaceutica`,  `viaadministracion`,`materiaprima`,  `excipiente`,  `cantidadunitaria`,  `unidadcantidad`,  `cambiosPrecioPVPIva`, `cambiosPrecioFechaCambio`,  `problemasSuministroFechaInicio`,  `problemasSuministroFechaFin`, LEFT(`problemasSuministroObservaciones`, 256) as `problemasSuministroObservaciones`,  `faltasCismed`,  `noSustituible` FROM `PRODUCTOS` ORDER BY `nombre` ASC;";

                    // These typed nulls give each conditional expression a nullable result type; a
                    // bare null set against Convert.ToInt32 or Convert.ToDecimal would have no
                    // common type and would not compile.
                    decimal? tempNullDecimal = null;
                    int? tempNullInt = null;
                    DateTime? tempNullDateTime = null;
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new PRODUCTOS();

                            // idProducto is converted with no DBNull check, so the column must be
                            // non-null: a NULL makes Convert.ToInt32 throw and the whole call
                            // fails.
                            item.idProducto = Convert.ToInt32(reader[nameof(item.idProducto)]);
                            // A NULL column comes back as DBNull.Value, whose ToString is an empty
                            // string. String properties therefore receive "" rather than null for
                            // NULL columns.
                            item.nombre = reader[nameof(item.nombre)]?.ToString();
                            // Unlike idProducto, idCategoria is tested against DBNull first and
                            // becomes null when the column is NULL.
                            item.idCategoria = reader[nameof(item.idCategoria)] is DBNull ? tempNullInt : Convert.ToInt32(reader[nameof(item.idCategoria)]);
                            item.codpresfarma = reader[nameof(item.codpresfarma)]?.ToString();
                            item.descripcionpf = reader[nameof(item.descripcionpf)]?.ToString();
                            item.codesp = reader[nameof(item.codesp)]?.ToString();
                            item.descripcionprod = reader[nameof(item.descripcionprod)]?.ToString();
                            item.descripcion2 = reader[nameof(item.descripcion2)]?.ToString();
                            // Decimal columns go through text. A NULL yields "", so the property
                            // becomes null; otherwise the value is printed and parsed back with
                            // Convert.ToDecimal in the current culture, so 3.75 becomes "3.75" and
                            // then 3.75m again.
                            item.preciofacturacion = !string.IsNullOrEmpty(reader[nameof(item.preciofacturacion)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.preciofacturacion)]?.ToString()) : tempNullDecimal;
                            item.precioreferencia = !string.IsNullOrEmpty(reader[nameof(item.precioreferencia)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.precioreferencia)]?.ToString()) : tempNullDecimal;
                            item.pvpiva = !string.IsNullOrEmpty(reader[nameof(item.pvpiva)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.pvpiva)]?.ToString()) : tempNullDecimal;
                            item.preciomenoroficial = !string.IsNullOrEmpty(reader[nameof(item.preciomenoroficial)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.preciomenoroficial)]?.ToString()) : tempNullDecimal;
                            item.preciomenorajustado = !string.IsNullOrEmpty(reader[nameof(item.preciomenorajustado)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.preciomenorajustado)]?.ToString()) : tempNullDecimal;
                            item.preciobajo = !string.IsNullOrEmpty(reader[nameof(item.preciobajo)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.preciobajo)]?.ToString()) : tempNullDecimal;
                            item.situacion = reader[nameof(item.situacion)]?.ToString();
                            item.distribucioncomercial = reader[nameof(item.distribucioncomercial)]?.ToString();
                            item.desc_pfarma = reader[nameof(item.desc_pfarma)]?.ToString();
                            item.descripcion = reader[nameof(item.descripcion)]?.ToString();
                            item.preciomaximofinanciacion = !string.IsNullOrEmpty(reader[nameof(item.preciomaximofinanciacion)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.preciomaximofinanciacion)]?.ToString()) : tempNullDecimal;
                            item.financiacion = reader[nameof(item.financiacion)]?.ToString();
                            item.aportacion = reader[nameof(item.aportacion)]?.ToString();
                            item.visado = reader[nameof(item.visado)]?.ToString();
                            item.caducidadendias = reader[nameof(item.caducidadendias)]?.ToString();
                            item.formafarmaceutica = reader[nameof(item.formafarmaceutica)]?.ToString();
                            item.viaadministracion = reader[nameof(item.viaadministracion)]?.ToString();
                            item.materiaprima = reader[nameof(item.materiaprima)]?.ToString();
                            item.excipiente = reader[nameof(item.excipiente)]?.ToString();
                            // cantidadunitaria is parsed as an integer from its text, so a stored
                            // value such as "2.5" would make Convert.ToInt32 throw a
                            // FormatException.
                            item.cantidadunitaria = !string.IsNullOrEmpty(reader[nameof(item.cantidadunitaria)]?.ToString()) ? Convert.ToInt32(reader[nameof(item.cantidadunitaria)]?.ToString()) : tempNullInt;
                            item.unidadcantidad = reader[nameof(item.unidadcantidad)]?.ToString();
                            item.cambiosPrecioPVPIva = !string.IsNullOrEmpty(reader[nameof(item.cambiosPrecioPVPIva)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.cambiosPrecioPVPIva)]?.ToString()) : tempNullDecimal;
                            // Dates take the same text round trip with Convert.ToDateTime, relying
                            // on the current culture to read back what ToString wrote. A NULL
                            // gives null.
                            item.cambiosPrecioFechaCambio = !string.IsNullOrEmpty(reader[nameof(item.cambiosPrecioFechaCambio)]?.ToString()) ? Convert.ToDateTime(reader[nameof(item.cambiosPrecioFechaCambio)]?.ToString()) : tempNullDateTime;
                            item.problemasSuministroFechaInicio = !string.IsNullOrEmpty(reader[nameof(item.problemasSuministroFechaInicio)]?.ToString()) ? Convert.ToDateTime(reader[nameof(item.problemasSuministroFechaInicio)]?.ToString()) : tempNullDateTime;
                            item.problemasSuministroFechaFin = !string.IsNullOrEmpty(reader[nameof(item.problemasSuministroFechaFin)]?.ToString()) ? Convert.ToDateTime(reader[nameof(item.problemasSuministroFechaFin)]?.ToString()) : tempNullDateTime;
                            item.problemasSuministroObservaciones = reader[nameof(item.problemasSuministroObservaciones)]?.ToString();
                            item.faltasCismed = reader[nameof(item.faltasCismed)]?.ToString();
                            item.noSustituible = reader[nameof(item.noSustituible)]?.ToString();

                            _res.Add(item);
                        }
                    }
                    // On the success path the connection is closed here; the catch disposes it
                    // instead.
                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                // Disposing releases the connection whether or not Open succeeded. The partly
                // filled list is dropped and the exception goes back to the caller.
                myConn.Dispose();
                throw ex;
            }

        }

        #endregion Productos
        #region CategoríasProducto

        /// <summary>
        /// Returns all CATEGORIAS_PRODUCTOS rows with no ORDER BY, so list order is whatever the
        /// server returns.
        /// </summary>
        public List<prod.CATEGORIAS_PRODUCTOS> ChargeCategoriasProducto() {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<prod.CATEGORIAS_PRODUCTOS>();
            try
            {

                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    command.CommandText = "SELECT * FROM `CATEGORIAS_PRODUCTOS` ";
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new prod.CATEGORIAS_PRODUCTOS();

                            item.idCategoria = Convert.ToInt32(reader[nameof(item.idCategoria)]);
                            // There is no null-conditional here, but a NULL nombre still yields ""
                            // through DBNull.ToString.
                            item.nombre = reader[nameof(item.nombre)].ToString();
                            // orden stays null where the column is NULL, matching the nullable
                            // property.
                            item.orden = reader[nameof(item.orden)] is DBNull ? (int?)null : Convert.ToInt32(reader[nameof(item.orden)]);

                            _res.Add(item);
                        }
                    }

                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                myConn.Dispose();
                throw ex;
            }

        }

        #endregion CategoríasProducto

        #region CambiosPrecio

        /// <summary>
        /// Returns all PRODUCTOS_CAMBIOS_PRECIO rows, unordered, each with a product code, an
        /// optional new price and a change date.
        /// </summary>
        public List<PRODUCTOS_CAMBIOS_PRECIO_mysql> ChargeProductosCambiosPrecio() {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<PRODUCTOS_CAMBIOS_PRECIO_mysql>();
            try
            {
                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    command.CommandText = @" SELECT * FROM `PRODUCTOS_CAMBIOS_PRECIO` ";

                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new PRODUCTOS_CAMBIOS_PRECIO_mysql();
                            item.codProducto = reader[nameof(item.codProducto)]?.ToString();
                            // new decimal?() is the null value of decimal?, used when the column
                            // text is empty.
                            item.cambiosPrecioPVPIva = !string.IsNullOrEmpty(reader[nameof(item.cambiosPrecioPVPIva)]?.ToString()) ? Convert.ToDecimal(reader[nameof(item.cambiosPrecioPVPIva)]?.ToString()) : new decimal?();
                            // The change date is converted without an empty check, so the column
                            // must be non-null: a NULL passes "" to Convert.ToDateTime, which
                            // throws and fails the whole call.
                            item.cambiosPrecioFechaCambio = Convert.ToDateTime(reader[nameof(item.cambiosPrecioFechaCambio)].ToString());

                            _res.Add(item);
                        }
                    }
                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                myConn.Dispose();
                throw ex;
            }

        }

        #endregion CambiosPrecio

        #region Covid Cofawin

        /// <summary>
        /// Gives every insert parameter its text form, and Convert.ToString maps null to an empty
        /// string, so no parameter value is null. The object return type fits the
        /// MySqlParameter(string, object) constructor.
        /// </summary>
        private static object ToSqlText(object value) {
            return Convert.ToString(value) ?? string.Empty;
        }

        /// <summary>
        /// Inserts one TEST_COVID row from the DTO. It returns true, or false when anything throws,
        /// and the exception itself is not passed on.
        /// </summary>
        public bool InsertTestCovid(Models.DTOs.TEST_COVID item) {
            var myConn = new MySqlConnection(connectionString);
            try
            {

                // Each column in the list is paired with the @-parameter at the same position in
                // VALUES. Adding a column needs a matching entry here and in the parameters array.
                var insertSql = @"INSERT INTO TEST_COVID (entidad, idOrigen, origen, tipoCentro, fechaMuestra, farmaceutico, colegiado, apellido1, apellido2, nombre, fNacimiento, sip, dni, pasaporte, telefono, correo, ingresadoHospital, sintomas, ocupacion, tipoMuestra, test, testRapido, nomComercial, resultado, denominacionFarmacia, sexo, municipioResidencia, codigoPostal, ct, horaTomaMuestra, fechaObtencionResultado, horaResultado, fabricante,  varianteBuscada, varianteLocalizada, fechaExpedicion) 
                                  VALUES(@entidad, @idOrigen, @origen, @tipoCentro, @fechaMuestra, @farmaceutico, @colegiado, @apellido1, @apellido2, @nombre, @fNacimiento, @sip, @dni, @pasaporte, @telefono, @correo, @ingresadoHospital, @sintomas, @ocupacion, @tipoMuestra, @test, @testRapido, @nomComercial, @resultado, @denominacionFarmacia, @sexo, @municipioResidencia, @codigoPostal, @ct, @horaTomaMuestra, @fechaObtencionResultado, @horaResultado, @fabricante, @varianteBuscada, @varianteLocalizada, @fechaExpedicion)";
                // Every value is sent as text through ToSqlText, and the four date fields pass
                // through Utils.Parse.parseStringDateMySql first. The array is typed object[]
                // because ExecuteSqlCommand takes its parameters as params object[].
                var parameters = new object[] {
                    new MySqlParameter("@entidad", ToSqlText(item.entidad)),
                    new MySqlParameter("@idOrigen", ToSqlText(item.idOrigen)),
                    new MySqlParameter("@origen", ToSqlText(item.origen)),
                    new MySqlParameter("@tipoCentro", ToSqlText(item.tipoCentro)),
                    new MySqlParameter("@fechaMuestra", ToSqlText(Utils.Parse.parseStringDateMySql(item.fechaMuestra))),
                    new MySqlParameter("@farmaceutico", ToSqlText(item.farmaceutico)),
                    new MySqlParameter("@colegiado", ToSqlText(item.colegiado)),
                    new MySqlParameter("@apellido1", ToSqlText(item.apellido1)),
                    new MySqlParameter("@apellido2", ToSqlText(item.apellido2)),
                    new MySqlParameter("@nombre", ToSqlText(item.nombre)),
                    new MySqlParameter("@fNacimiento", ToSqlText(Utils.Parse.parseStringDateMySql(item.fNacimiento))),
                    new MySqlParameter("@sip", ToSqlText(item.sip)),
                    new MySqlParameter("@dni", ToSqlText(item.dni)),
                    new MySqlParameter("@pasaporte", ToSqlText(item.pasaporte)),
                    new MySqlParameter("@telefono", ToSqlText(item.telefono)),
                    new MySqlParameter("@correo", ToSqlText(item.correo)),
                    new MySqlParameter("@ingresadoHospital", ToSqlText(item.ingresadoHospital)),
                    new MySqlParameter("@sintomas", ToSqlText(item.sintomas)),
                    new MySqlParameter("@ocupacion", ToSqlText(item.ocupacion)),
                    new MySqlParameter("@tipoMuestra", ToSqlText(item.tipoMuestra)),
                    new MySqlParameter("@test", ToSqlText(item.test)),
                    new MySqlParameter("@testRapido", ToSqlText(item.testRapido)),
                    new MySqlParameter("@nomComercial", ToSqlText(item.nomComercial)),
                    new MySqlParameter("@resultado", ToSqlText(item.resultado)),
                    new MySqlParameter("@denominacionFarmacia", ToSqlText(item.denominacionFarmacia)),
                    new MySqlParameter("@sexo", ToSqlText(item.sexo)),
                    new MySqlParameter("@municipioResidencia", ToSqlText(item.municipioResidencia)),
                    new MySqlParameter("@codigoPostal", ToSqlText(item.codigoPostal)),
                    new MySqlParameter("@ct", ToSqlText(item.ct)),
                    new MySqlParameter("@horaTomaMuestra", ToSqlText(item.horaTomaMuestra)),
                    new MySqlParameter("@fechaObtencionResultado", ToSqlText(Utils.Parse.parseStringDateMySql(item.fechaObtencionResultado))),
                    new MySqlParameter("@horaResultado", ToSqlText(item.horaResultado)),
                    new MySqlParameter("@fabricante", ToSqlText(item.fabricante)),
                    new MySqlParameter("@varianteBuscada", ToSqlText(item.varianteBuscada)),
                    new MySqlParameter("@varianteLocalizada", ToSqlText(item.varianteLocalizada)),
                    new MySqlParameter("@fechaExpedicion", ToSqlText(Utils.Parse.parseStringDateMySql(item.fechaExpedicion)))
                };
                // The insert runs through an Entity Framework context, not through myConn. The
                // using block disposes the context once the command finishes.
                using (var ctx = new prod.syvodex_web_prodEntities()) {
                    ctx.Database.ExecuteSqlCommand(insertSql, parameters);
                }
                // True means only that the command ran without throwing; the affected row count is
                // not checked.
                return true;
            }
            catch (Exception)
            {
                myConn.Dispose();
                return false;
            }

        }

        /// <summary>
        /// Returns the tests recorded for one colegiado, newest fechaMuestra first. The colegiado
        /// is bound as a parameter, and null is sent as an empty string.
        /// </summary>
        public List<TCovidDTO> ChargeTCovid(string colegiado) {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<TCovidDTO>();
            try
            {

                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    command.CommandText = "SELECT  `Sip`,  `FechaMuestra`,  `Fabricante`,  `Resultado` FROM `TEST_COVID` WHERE colegiado = @colegiado ORDER BY `fechaMuestra` DESC;";
                    command.Parameters.AddWithValue("@colegiado", colegiado ?? string.Empty);
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new TCovidDTO();

                            item.Sip = reader["sip"]?.ToString();
                            item.FechaMuestra = reader["fechaMuestra"]?.ToString();
                            string _fab = reader["fabricante"]?.ToString();
                            // A fabricante longer than 65 characters is cut to its first 65 plus
                            // "..", so an 80-character name becomes 67 characters. Shorter names
                            // pass unchanged.
                            item.Fabricante = _fab.Length > 65 ? _fab.Substring(0, 65) + ".." : _fab;
                            item.Resultado = reader["resultado"]?.ToString();

                            _res.Add(item);
                        }
                    }
                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                myConn.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the test types whose softDelete is not true. IS NOT true also keeps rows where
        /// softDelete is NULL, which a plain = false test would drop.
        /// </summary>
        public List<TCovidTipoDTO> ChargeTCovidTipo() {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<TCovidTipoDTO>();
            try
            {

                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    command.CommandText = "SELECT  `Id`, `nombre` FROM `TEST_COVID_TIPOS` WHERE softDelete IS NOT true";
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new TCovidTipoDTO();

                            // id holds the text form of the Id column, since the DTO property is a
                            // string.
                            item.id = reader[nameof(item.id)]?.ToString();
                            item.nombre = reader[nameof(item.nombre)]?.ToString();

                            _res.Add(item);
                        }
                    }
                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                myConn.Dispose();
                throw ex;
            }

        }

        /// <summary>
        /// Returns tester colegiado entries using the same softDelete IS NOT true filter, so rows
        /// with NULL and with false are both kept.
        /// </summary>
        public List<TestersDTO> getTesters() {
            var myConn = new MySqlConnection(connectionString);
            var _res = new List<TestersDTO>();
            try
            {

                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    command.CommandText = "SELECT  `Id`, `colegiado` FROM `_COFAWIN_TESTERS` WHERE softDelete IS NOT true";
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            var item = new TestersDTO();

                            item.id = reader[nameof(item.id)]?.ToString();
                            item.colegiado = reader[nameof(item.colegiado)]?.ToString();

                            _res.Add(item);
                        }
                    }
                    myConn.Close();
                }

                return _res;
            }
            catch (Exception ex)
            {
                myConn.Dispose();
                throw ex;
            }

        }

        #endregion Fin Covid Cofawin

        #region CofawinUpdate

        /// <summary>
        /// Returns the newest _COFAWIN row (highest id) for the requested testMode. When testmode
        /// is true and no test row exists, it falls back to the newest non-test row. If neither
        /// query finds a row, or anything fails, the caller gets a CofawinDTO with default values
        /// or only partly filled.
        /// </summary>
        public CofawinDTO GetLatestVersionForMe_old(bool testmode = false) {
            var myConn = new MySqlConnection(connectionString);
            var _res = new CofawinDTO();
            try
            {
                bool successModeTest = false;
                using (MySqlCommand command = new MySqlCommand()) {
                    myConn.Open();
                    command.Connection = myConn;
                    // The bool is interpolated as True or False, which MySQL reads as its boolean
                    // literals. LIMIT 1 means the loop below runs at most once.
                    command.CommandText = $"SELECT * FROM `_COFAWIN` WHERE testMode = {testmode} ORDER BY id DESC LIMIT 1";
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            successModeTest = true;
                            _res.id = Convert.ToInt32(reader[nameof(_res.id)]);
                            _res.link = reader[nameof(_res.link)].ToString();
                            _res.testMode = Convert.ToBoolean(reader[nameof(_res.testMode)]);
                            // Version is parsed from text with float.Parse in the current culture.
                            // A NULL Version gives "" and throws, and the catch below absorbs it.
                            _res.Version = float.Parse(reader[nameof(_res.Version)]?.ToString());
                        }
                    }

                    // The fallback runs only for a test-mode request that found nothing; a normal
                    // request with no rows returns the default DTO.
                    if (testmode && !successModeTest) {
                        command.CommandText = $"SELECT * FROM `_COFAWIN` WHERE testMode = {false.ToString()} ORDER BY id DESC LIMIT 1";
                        // The first reader is already disposed at this point, which is needed
                        // because one MySqlConnection serves a single open reader at a time.
                        using (var reader2 = command.ExecuteReader()) {
                            while (reader2.Read()) {
                                _res.id = Convert.ToInt32(reader2[nameof(_res.id)]);
                                _res.link = reader2[nameof(_res.link)].ToString();
                                _res.testMode = Convert.ToBoolean(reader2[nameof(_res.testMode)]);
                                _res.Version = float.Parse(reader2[nameof(_res.Version)]?.ToString());
                            }
                        }
                    }
                    myConn.Close();
                }
            }
            catch (Exception)
            {
                // Any failure is swallowed here: the connection is closed and whatever _res holds
                // is returned.
                myConn.Close();
            }
            return _res;
        }

        #endregion
    }
}
