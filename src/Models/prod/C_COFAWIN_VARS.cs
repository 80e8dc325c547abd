/*
 * Settings row holding an optional Nomenclator_Dias_Notificaciones count and a Desc text.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public partial class C_COFAWIN_VARS
    {
        public int id { get; set; }
        public Nullable<int> Nomenclator_Dias_Notificaciones { get; set; }
        public string Desc { get; set; }
    }
}
