using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using Xunit.Sdk;

namespace CaldaVel.Tests
{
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
