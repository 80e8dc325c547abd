/*
 * Local user row keyed by idContactoNavision, holding contact fields, pin, pass, ADSL fields and
 * the pharmacy identifiers for the user.
 */
namespace CaldaVel.Models.local
{
    using System;
    
    public partial class L_USUARIOS
    {
        public long idContactoNavision { get; set; }
        public string nombre { get; set; }
        public string pin { get; set; }
        public string pass { get; set; }
        public string email { get; set; }
        public string telefono { get; set; }
        public string movil { get; set; }
        public string direccion { get; set; }
        public string ciudad { get; set; }
        public string telefonoADSL { get; set; }
        public string nAdminADSL { get; set; }
        /// <summary>
        /// isLoggued has three states, so a test of isLoggued == true treats null like false, while
        /// isLoggued != false treats null like true.
        /// </summary>
        public Nullable<bool> isLoggued { get; set; }
        public string idFarmaciaUser { get; set; }
        public string nombreFarmaciaUser { get; set; }
        public string emailFarmaciaUser { get; set; }
    }
}
