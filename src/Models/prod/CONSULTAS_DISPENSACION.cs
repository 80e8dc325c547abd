/*
 * Dispensation query record with pharmacy contact details, the query text, patient sip and product
 * code. fecha is required, while the check, date and sent flags are nullable, so each can be unset
 * rather than false.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public class CONSULTAS_DISPENSACION
    {
        public int idConsulta { get; set; }
        public string numFarmacia { get; set; }
        public string nombreFarmacia { get; set; }
        public string telefono { get; set; }
        public string email { get; set; }
        public string movil { get; set; }
        public string nombre { get; set; }
        public string consulta { get; set; }
        /// <summary>
        /// As a non-nullable DateTime, fecha holds DateTime.MinValue until it is assigned.
        /// </summary>
        public System.DateTime fecha { get; set; }
        public string sip { get; set; }
        public string codigoProducto { get; set; }
        public Nullable<bool> comprobadaDispensacion { get; set; }
        public Nullable<System.DateTime> fechaHoraDispensacion { get; set; }
        public Nullable<System.DateTime> fechaModificacion { get; set; }
        public Nullable<bool> isSended { get; set; }
        public Nullable<bool> enviadoNAV { get; set; }
        public Nullable<bool> emailEnviado { get; set; }
    }
}
