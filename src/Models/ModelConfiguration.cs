using MySql.Data.MySqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace CaldaVel.Models
{
    /// <summary>
    /// Entity Framework providers of both models. EF finds this class on its own, since it is in
    /// the same assembly as the contexts; there is no entityFramework section in App.config.
    /// </summary>
    public class ModelConfiguration : DbConfiguration
    {
        public ModelConfiguration()
        {
            // Local model (COFALOCALEntities): SQLite.
            // Its connections are System.Data.SQLite ones, so EF also looks the services up by that name.
            var sqliteServices = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite.EF6", sqliteServices);
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", sqliteServices);

            // Central model (syvodex_web_prodEntities): MySQL.
            SetProviderFactory("MySql.Data.MySqlClient", MySqlClientFactory.Instance);
            SetProviderServices("MySql.Data.MySqlClient", MySql.Data.EntityFramework.MySqlProviderServices.Instance);
        }
    }
}
