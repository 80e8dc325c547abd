/*
 * Row with nullable int identifiers pre, cod and esp, a name, a date_edition and four nullable
 * double amounts; every column, including pre, can be null.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN_VARS
    {
        public Nullable<int> pre { get; set; }
        public string name { get; set; }
        public Nullable<int> cod { get; set; }
        public Nullable<int> esp { get; set; }
        public Nullable<double> pre_facturacion { get; set; }
        public Nullable<System.DateTime> date_edition { get; set; }
        public Nullable<double> pvp_recomendado { get; set; }
        public Nullable<double> pvp_laboratorio { get; set; }
        public Nullable<double> pvp_colegio { get; set; }
    }
}
