/*
 * One change entry for a codesp at a fecha, flagged esnuevo or esborrado, with the cambios kept as
 * free text.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public partial class HISTORIAL_CAMBIOS_PRODUCTOS
    {
        public int id { get; set; }
        public System.DateTime fecha { get; set; }
        public string codesp { get; set; }
        public bool esnuevo { get; set; }
        public bool esborrado { get; set; }
        public string cambios { get; set; }
    }
}
