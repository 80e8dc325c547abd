/*
 * Local status row: lastUpdate is kept as a string, and the three counters are nullable longs that
 * read null until first set.
 */
namespace CaldaVel.Models.local
{
    using System;
    
    public partial class L_SYSTEM
    {
        public long id { get; set; }
        public string lastUpdate { get; set; }
        public Nullable<long> dudasUpdated { get; set; }
        public Nullable<long> dispensacionesUpdated { get; set; }
        public Nullable<long> peticionesUpdated { get; set; }
    }
}
