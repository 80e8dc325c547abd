/*
 * Stores a nullable fecha_ultimo_aviso for a colegiado, kept as text, per row.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public partial class C_COFAWIN_TOASTS_USER_DATE
    {
        public int id { get; set; }
        public string colegiado { get; set; }
        public Nullable<System.DateTime> fecha_ultimo_aviso { get; set; }
    }
}
