using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit.Sdk;

namespace CaldaVel.Tests
{
    public static class LocalFolder
    {
        /// <summary>
        /// TestData.Reset deletes the local file before the app creates it again, and File.Delete
        /// throws when the SqLite folder itself is missing, as in a fresh build output.
        /// </summary>
        [ModuleInitializer]
        public static void Create()
        {
            Directory.CreateDirectory(Path.Combine(Utils.Tools.getBasePath(), Utils.Constants.FolderSqlite));
        }
    }

    /// <summary>
    /// Rows of the tables only the raw SQL of the app reads (TEST_COVID_TIPOS), and NULL cells the
    /// EF entities cannot leave out.
    /// </summary>
    public static class CentralSql
    {
        public static void Run(string sql)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["syvodex_web_pro"].ConnectionString))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["syvodex_web_pro"].ConnectionString))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// Runs a test in the culture of the pharmacies that use the program, where dates are written
    /// dd/MM/yyyy and decimals with a comma.
    /// </summary>
    public class SpanishCultureAttribute : BeforeAfterTestAttribute
    {
        private CultureInfo culture, uiCulture;

        public override void Before(MethodInfo methodUnderTest)
        {
            culture = CultureInfo.CurrentCulture;
            uiCulture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        }

        public override void After(MethodInfo methodUnderTest)
        {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
        }
    }
}
