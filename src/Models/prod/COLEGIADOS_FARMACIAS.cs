/*
 * Links a Colegiado to a Farmacia over a period whose bounds, Desde_Periodo and Hasta_Periodo, are
 * kept as text, with Titularidad also as text. The timestamp may be null.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public class COLEGIADOS_FARMACIAS
    {
        public int id { get; set; }
        public string Desde_Periodo { get; set; }
        public string Colegiado { get; set; }
        public string Farmacia { get; set; }
        public string Hasta_Periodo { get; set; }
        public string Titularidad { get; set; }
        public Nullable<System.DateTime> timestamp { get; set; }
    }
}
