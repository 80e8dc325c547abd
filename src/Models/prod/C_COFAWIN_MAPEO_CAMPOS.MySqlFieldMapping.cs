/*
 * Row pairing a field_cofawin name with a table_mysql and field_mysql pair, plus free comentario
 * text.
 */
namespace CaldaVel.Models.prod
{
    public partial class C_COFAWIN_MAPEO_CAMPOS
    {
        public string field_cofawin { get; set; }
        public string table_mysql { get; set; }
        public string field_mysql { get; set; }
        public string comentario { get; set; }
    }
}
