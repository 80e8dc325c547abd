/*
 * Local query row keyed by a long idConsulta, with contact fields, a required fecha and an
 * isSended flag that starts false.
 */
namespace CaldaVel.Models.local
{
    using System;
    
    public partial class L_CONSULTAS_DUDAS
    {
        public long idConsulta { get; set; }
        public string numFarmacia { get; set; }
        public string nombreFarmacia { get; set; }
        public string telefono { get; set; }
        public string email { get; set; }
        public string movil { get; set; }
        public string nombre { get; set; }
        public string consulta { get; set; }
        public System.DateTime fecha { get; set; }
        public bool isSended { get; set; }
        public string telefonoADSL { get; set; }
        public string nAdminADSL { get; set; }
        /// <summary>
        /// tipoConsulta is a nullable long, so rows without a type read back as null rather than 0.
        /// </summary>
        public Nullable<long> tipoConsulta { get; set; }
    }
}
