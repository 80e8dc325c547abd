/*
 * Pairs a field name, Nombre_campo, with a Descripcion_usuario text.
 */
namespace CaldaVel.Models.prod {
    public partial class C_COFAWIN_MAPEO_CAMPOS
    {
        public int id { get; set; }
        public string Nombre_campo { get; set; }
        public string Descripcion_usuario { get; set; }
    }
}
