/*
 * Local row for one dispensing query, keyed by a long idConsulta; fecha is required while
 * fechaHoraDispensacion stays null until set.
 */
namespace CaldaVel.Models.local
{
    using System;
    
    public partial class L_CONSULTAS_DISPENSACION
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
        public string sip { get; set; }
        public string codigoProducto { get; set; }
        public bool comprobadaDispensacion { get; set; }
        public Nullable<System.DateTime> fechaHoraDispensacion { get; set; }
        /// <summary>
        /// comprobadaDispensacion and isSended are plain bools, so new rows start with both false.
        /// </summary>
        public bool isSended { get; set; }
    }
}
