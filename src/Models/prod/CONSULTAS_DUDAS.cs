/*
 * Query record with pharmacy contact details, the query text, 3G and ADSL admin numbers and
 * phones, and a nullable tipoDeConsulta. The sent and email flags are nullable, so each can be
 * unset rather than false.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    public class CONSULTAS_DUDAS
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
        public Nullable<System.DateTime> fechaModificacion { get; set; }
        public string numAdmin3G { get; set; }
        public string tfno3G { get; set; }
        public string numAdminADSL { get; set; }
        public string tfnoADSL { get; set; }
        public Nullable<int> tipoDeConsulta { get; set; }
        public Nullable<bool> isSended { get; set; }
        public Nullable<bool> enviadoNAV { get; set; }
        public Nullable<bool> emailEnviado { get; set; }
    }
}
