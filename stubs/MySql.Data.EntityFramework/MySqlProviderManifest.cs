// Stands in for the MySql.Data.EntityFramework package (EF6 provider for MySQL), which no registry
// here serves. Own code: the provider manifest, i.e. the MySQL store types an SSDL may name and how
// they map to and from EDM types.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    /// <summary>The MySQL store types and their EDM counterparts. Any manifest token is accepted.</summary>
    public sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        // Store type name, EDM kind, facet XML. Written here rather than shipped as a resource.
        private static readonly string[][] TypeTable =
        {
            new[] { "bool", "Boolean", "" },
            new[] { "boolean", "Boolean", "" },
            new[] { "bit", "Boolean", "" },
            new[] { "tinyint", "SByte", "" },
            new[] { "utinyint", "Byte", "" },
            new[] { "smallint", "Int16", "" },
            new[] { "usmallint", "Int32", "" },
            new[] { "mediumint", "Int32", "" },
            new[] { "umediumint", "Int32", "" },
            new[] { "int", "Int32", "" },
            new[] { "integer", "Int32", "" },
            new[] { "uint", "Int64", "" },
            new[] { "bigint", "Int64", "" },
            new[] { "ubigint", "Decimal", UDec() },
            new[] { "year", "Int16", "" },
            new[] { "float", "Single", "" },
            new[] { "double", "Double", "" },
            new[] { "real", "Double", "" },
            new[] { "decimal", "Decimal", Dec() },
            new[] { "numeric", "Decimal", Dec() },
            new[] { "char", "String", Str(255, false, true) },
            new[] { "varchar", "String", Str(65535, false, false) },
            new[] { "nchar", "String", Str(255, false, true) },
            new[] { "nvarchar", "String", Str(65535, false, false) },
            new[] { "tinytext", "String", Str(255, true, false) },
            new[] { "text", "String", Str(65535, true, false) },
            new[] { "mediumtext", "String", Str(16777215, true, false) },
            new[] { "longtext", "String", Str(int.MaxValue, true, false) },
            new[] { "json", "String", Str(int.MaxValue, true, false) },
            new[] { "enum", "String", Str(65535, true, false) },
            new[] { "set", "String", Str(65535, true, false) },
            new[] { "guid", "Guid", "" },
            new[] { "date", "DateTime", Prec(0) },
            new[] { "datetime", "DateTime", Prec(6) },
            new[] { "timestamp", "DateTime", Prec(6) },
            new[] { "time", "Time", Prec(6) },
            new[] { "binary", "Binary", Bin(255, false, true) },
            new[] { "varbinary", "Binary", Bin(65535, false, false) },
            new[] { "tinyblob", "Binary", Bin(255, true, false) },
            new[] { "blob", "Binary", Bin(65535, true, false) },
            new[] { "mediumblob", "Binary", Bin(16777215, true, false) },
            new[] { "longblob", "Binary", Bin(int.MaxValue, true, false) },
        };

        private static string Dec() =>
            "<Precision Minimum=\"1\" Maximum=\"65\" DefaultValue=\"10\" Constant=\"false\" />" +
            "<Scale Minimum=\"0\" Maximum=\"30\" DefaultValue=\"0\" Constant=\"false\" />";

        private static string UDec() =>
            "<Precision Minimum=\"20\" Maximum=\"20\" DefaultValue=\"20\" Constant=\"true\" />" +
            "<Scale Minimum=\"0\" Maximum=\"0\" DefaultValue=\"0\" Constant=\"true\" />";

        private static string Prec(int max) =>
            $"<Precision Minimum=\"0\" Maximum=\"{max}\" DefaultValue=\"0\" Constant=\"{(max == 0 ? "true" : "false")}\" />";

        private static string Str(int max, bool constant, bool fixedLength) =>
            (constant
                ? $"<MaxLength DefaultValue=\"{max}\" Constant=\"true\" />"
                : $"<MaxLength Minimum=\"1\" Maximum=\"{max}\" DefaultValue=\"{max}\" Constant=\"false\" />") +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            $"<FixedLength DefaultValue=\"{(fixedLength ? "true" : "false")}\" Constant=\"true\" />";

        private static string Bin(int max, bool constant, bool fixedLength) =>
            (constant
                ? $"<MaxLength DefaultValue=\"{max}\" Constant=\"true\" />"
                : $"<MaxLength Minimum=\"1\" Maximum=\"{max}\" DefaultValue=\"{max}\" Constant=\"false\" />") +
            $"<FixedLength DefaultValue=\"{(fixedLength ? "true" : "false")}\" Constant=\"true\" />";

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

        private readonly Dictionary<string, PrimitiveType> storeTypes;

        public MySqlProviderManifest(string manifestToken) : base(ManifestXml())
        {
            Token = manifestToken;
            storeTypes = GetStoreTypes().ToDictionary(t => t.Name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The token this manifest was asked for (kept only for information).</summary>
        public string Token { get; }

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
            string name = store.Name.ToLowerInvariant();
            switch (store.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                {
                    bool isFixed = name == "char" || name == "nchar";
                    int? max = IntFacet(storeType, "MaxLength");
                    return max.HasValue && max.Value != int.MaxValue
                        ? TypeUsage.CreateStringTypeUsage(edm, true, isFixed, max.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, isFixed);
                }
                case PrimitiveTypeKind.Binary:
                {
                    bool isFixed = name == "binary";
                    int? max = IntFacet(storeType, "MaxLength");
                    return max.HasValue && max.Value != int.MaxValue
                        ? TypeUsage.CreateBinaryTypeUsage(edm, isFixed, max.Value)
                        : TypeUsage.CreateBinaryTypeUsage(edm, isFixed);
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
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(edm, ByteFacet(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            if (edmType == null) throw new ArgumentNullException(nameof(edmType));
            var prim = edmType.EdmType as PrimitiveType
                ?? throw new ArgumentException("No MySQL store type for " + edmType.EdmType);
            switch (prim.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return Default("bool");
                case PrimitiveTypeKind.Byte: return Default("utinyint");
                case PrimitiveTypeKind.SByte: return Default("tinyint");
                case PrimitiveTypeKind.Int16: return Default("smallint");
                case PrimitiveTypeKind.Int32: return Default("int");
                case PrimitiveTypeKind.Int64: return Default("bigint");
                case PrimitiveTypeKind.Single: return Default("float");
                case PrimitiveTypeKind.Double: return Default("double");
                case PrimitiveTypeKind.Guid: return Default("guid");
                case PrimitiveTypeKind.Time: return Default("time");
                case PrimitiveTypeKind.DateTime:
                {
                    var p = ByteFacet(edmType, "Precision");
                    return TypeUsage.CreateDateTimeTypeUsage(storeTypes["datetime"], p.HasValue ? (byte?)Math.Min(p.Value, (byte)6) : null);
                }
                case PrimitiveTypeKind.Decimal:
                {
                    var p = ByteFacet(edmType, "Precision") ?? 18;
                    var s = ByteFacet(edmType, "Scale") ?? 2;
                    return TypeUsage.CreateDecimalTypeUsage(storeTypes["decimal"], p, s);
                }
                case PrimitiveTypeKind.String:
                {
                    int? max = IntFacet(edmType, "MaxLength");
                    bool isFixed = edmType.Facets.TryGetValue("FixedLength", false, out var ff) && ff.Value is bool b && b;
                    if (isFixed && max.HasValue && max.Value <= 255)
                        return TypeUsage.CreateStringTypeUsage(storeTypes["char"], true, true, max.Value);
                    if (max.HasValue && max.Value <= 16383)
                        return TypeUsage.CreateStringTypeUsage(storeTypes["varchar"], true, false, max.Value);
                    return TypeUsage.CreateStringTypeUsage(storeTypes["longtext"], true, false);
                }
                case PrimitiveTypeKind.Binary:
                {
                    int? max = IntFacet(edmType, "MaxLength");
                    bool isFixed = edmType.Facets.TryGetValue("FixedLength", false, out var ff) && ff.Value is bool b && b;
                    if (isFixed && max.HasValue && max.Value <= 255)
                        return TypeUsage.CreateBinaryTypeUsage(storeTypes["binary"], true, max.Value);
                    if (max.HasValue && max.Value <= 65535)
                        return TypeUsage.CreateBinaryTypeUsage(storeTypes["varbinary"], false, max.Value);
                    return TypeUsage.CreateBinaryTypeUsage(storeTypes["longblob"], false);
                }
                default:
                    throw new NotSupportedException("No MySQL store type for EDM type " + prim.Name);
            }
        }

        private TypeUsage Default(string storeName) => TypeUsage.CreateDefaultTypeUsage(storeTypes[storeName]);
    }
}
