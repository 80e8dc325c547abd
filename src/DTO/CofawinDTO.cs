using System;

namespace CaldaVel.DTO
{
    /// <summary>
    /// One application update entry; nullable fields may be absent in the stored row.
    /// </summary>
    public class CofawinDTO
    {            
        public int id { get; set; } // id de la tabla actualizaciones
        /// <summary>
        /// Held as float, so version numbers are compared as decimals, not as dotted parts.
        /// </summary>
        public float Version { get; set; } // Version de la actualizacion
        public DateTime? dateRelease { get; set; } // Fecha de la actualizacion
        public string link { get; set; } // Link a la actualizacion
        public bool? testMode { get; set; } // Esta de testeo?
    }
}
