// Stands in for the MySql.Data.EntityFramework package (EF6 provider for MySQL), which no registry
// here serves. Own code: the DbProviderServices EF asks for under the invariant name
// "MySql.Data.MySqlClient". Connections and commands are MySql.Data's own.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// EF6 provider services for MySQL/MariaDB. Register with
    /// <c>SetProviderServices("MySql.Data.MySqlClient", MySqlProviderServices.Instance)</c>.
    /// </summary>
    public sealed class MySqlProviderServices : DbProviderServices
    {
        /// <summary>The token returned for every connection; the manifest accepts any token.</summary>
        public const string DefaultManifestToken = "5.7";

        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        private MySqlProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            if (connection == null) throw new ArgumentNullException(nameof(connection));
            // A fixed token: no round trip to the server is needed to build the model.
            return DefaultManifestToken;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            if (commandTree == null) throw new ArgumentNullException(nameof(commandTree));
            MySqlCommand command = MySqlSqlGenerator.CreateCommand(commandTree);
            return CreateCommandDefinition(command);
        }
    }
}
