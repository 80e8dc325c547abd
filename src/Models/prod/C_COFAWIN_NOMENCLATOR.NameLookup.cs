/*
 * Row with a required int key, an optional cod and a nombre string.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN_NOMENCLATOR
    {
        public int key { get; set; }
        public Nullable<int> cod { get; set; }
        public string nombre { get; set; }
    }
}
