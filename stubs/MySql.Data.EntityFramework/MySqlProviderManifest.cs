// Stands in for the MySql.Data.EntityFramework package (EF6 provider for MySQL), which no registry
// here serves. Own code: the provider manifest, i.e. the MySQL store types the program's SSDL names
// and the EDM types they map to.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    /// <summary>The MySQL store types and their EDM counterparts. Any manifest token is accepted.</summary>
    public sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        // Store type name, EDM kind, facet XML: the store types the SSDL of the central model uses.
        // Written here rather than shipped as a resource.
        private static readonly string[][] TypeTable =
        {
            new[] { "bool", "Boolean", "" },
            new[] { "tinyint", "SByte", "" },
            new[] { "smallint", "Int16", "" },
            new[] { "int", "Int32", "" },
            new[] { "float", "Single", "" },
            new[] { "decimal", "Decimal", Dec() },
            new[] { "varchar", "String", Str(65535, false) },
            new[] { "longtext", "String", Str(int.MaxValue, true) },
            new[] { "datetime", "DateTime", "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"0\" Constant=\"false\" />" },
        };

        private static string Dec() =>
            "<Precision Minimum=\"1\" Maximum=\"65\" DefaultValue=\"10\" Constant=\"false\" />" +
            "<Scale Minimum=\"0\" Maximum=\"30\" DefaultValue=\"0\" Constant=\"false\" />";

        private static string Str(int max, bool constant) =>
            (constant
                ? $"<MaxLength DefaultValue=\"{max}\" Constant=\"true\" />"
                : $"<MaxLength Minimum=\"1\" Maximum=\"{max}\" DefaultValue=\"{max}\" Constant=\"false\" />") +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" />";

        /// <summary>
        /// Only the nine store types of TypeTable go into this manifest, whereas MySql.Data's own
        /// manifest also declares types such as bigint, char, text, blob and time.
        /// </summary>
        private static XmlReader ManifestXml()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<ProviderManifest Namespace=\"MySql\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>");
            foreach (var t in TypeTable)
            {
                sb.Append($"<Type Name=\"{t[0]}\" PrimitiveTypeKind=\"{t[1]}\">");
                if (t[2].Length > 0) sb.Append("<FacetDescriptions>").Append(t[2]).Append("</FacetDescriptions>");
                sb.Append("</Type>");
            }
            sb.Append("</Types></ProviderManifest>");
            return XmlReader.Create(new StringReader(sb.ToString()));
        }

        /// <summary>
        /// The manifest token is ignored, so every server version gets the same types, whereas
        /// MySql.Data's manifest takes the server version from the token.
        /// </summary>
        public MySqlProviderManifest(string manifestToken) : base(ManifestXml())
        {
        }

        /// <summary>LINQ's StartsWith/EndsWith/Contains with a constant become LIKE with this escape character.</summary>
        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = MySqlSqlGenerator.LikeEscape;
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            if (argument == null) throw new ArgumentNullException(nameof(argument));
            char e = MySqlSqlGenerator.LikeEscape;
            return argument.Replace(e.ToString(), new string(e, 2)).Replace("%", e + "%").Replace("_", e + "_");
        }

        /// <summary>
        /// Gives null for every information type, whereas MySql.Data's manifest returns its store
        /// schema definition and mapping XML here.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType) => null;

        private static int? IntFacet(TypeUsage tu, string name)
        {
            if (tu.Facets.TryGetValue(name, false, out var f) && f.Value is int i && !f.IsUnbounded) return i;
            return null;
        }

        private static byte? ByteFacet(TypeUsage tu, string name)
        {
            if (tu.Facets.TryGetValue(name, false, out var f) && f.Value is byte b) return b;
            return null;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            if (storeType == null) throw new ArgumentNullException(nameof(storeType));
            var store = storeType.EdmType as PrimitiveType
                ?? throw new ArgumentException("Not a MySQL store type: " + storeType.EdmType);
            var edm = PrimitiveType.GetEdmPrimitiveType(store.PrimitiveTypeKind);
            switch (store.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                {
                    int? max = IntFacet(storeType, "MaxLength");
                    return max.HasValue && max.Value != int.MaxValue
                        ? TypeUsage.CreateStringTypeUsage(edm, true, false, max.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, false);
                }
                case PrimitiveTypeKind.Decimal:
                {
                    var p = ByteFacet(storeType, "Precision");
                    var s = ByteFacet(storeType, "Scale");
                    return p.HasValue && s.HasValue
                        ? TypeUsage.CreateDecimalTypeUsage(edm, p.Value, s.Value)
                        : TypeUsage.CreateDecimalTypeUsage(edm);
                }
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, ByteFacet(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        /// <summary>Only a model built from code asks for this; the program's models name their store types.</summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            // Throws for every EDM type, whereas MySql.Data's provider maps EDM types to MySQL
            // store types.
            throw new NotSupportedException("No MySQL store type for EDM type " + edmType.EdmType.Name);
        }
    }
}
