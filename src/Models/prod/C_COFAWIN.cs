/*
 * Release row holding a float Version, an optional dateRelease, a link, and a nullable testMode
 * flag.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public partial class C_COFAWIN
    {
        public int id { get; set; }
        public float Version { get; set; }
        public Nullable<System.DateTime> dateRelease { get; set; }
        public string link { get; set; }
        public Nullable<bool> testMode { get; set; }
    }
}
