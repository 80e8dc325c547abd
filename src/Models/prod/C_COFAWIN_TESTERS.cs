/*
 * Tester entry with an integer colegiado and a softDelete flag.
 */
namespace CaldaVel.Models.prod {
    public partial class C_COFAWIN_TESTERS
    {
        public int id { get; set; }
        public int colegiado { get; set; }
        public bool softDelete { get; set; }
    }
}
