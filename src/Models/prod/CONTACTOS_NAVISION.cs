/*
 * Maps one contact row. All the date fields, the previous contact id and the version are nullable,
 * while login, token, location and phone values are plain strings that default to null.
 */
namespace CaldaVel.Models.prod {
    using System;
    
    /// <summary>
    /// Contact record holding login, token and client version data. SyvodexWIN_Version is a
    /// nullable float, so a contact may have no recorded version.
    /// </summary>
    public class CONTACTOS_NAVISION
    {
        public int idContactoNavision { get; set; }
        public string pass { get; set; }
        public string pin { get; set; }
        public string nombre { get; set; }
        public string email { get; set; }
        public string subtipo { get; set; }
        public string direccion { get; set; }
        public string ciudad { get; set; }
        public string telefono { get; set; }
        public string provincia { get; set; }
        public string almacen { get; set; }
        public Nullable<System.DateTime> fechaUltimoAcceso { get; set; }
        public Nullable<System.DateTime> fechaRegistro { get; set; }
        public string telefonoADSL { get; set; }
        public string numAdmADSL { get; set; }
        public Nullable<System.DateTime> fechaAccesoSyvodexWin { get; set; }
        public Nullable<float> SyvodexWIN_Version { get; set; }
        public string idZonaHoraria { get; set; }
        public string qr { get; set; }
        public string codigoPostal { get; set; }
        /// <summary>
        /// token and tokenFirma are separate strings, and fechaCreacionToken is nullable, so
        /// nothing here ties a token to its creation date.
        /// </summary>
        public string token { get; set; }
        public Nullable<System.DateTime> fechaCreacionToken { get; set; }
        public string tokenFirma { get; set; }
        /// <summary>
        /// Nullable int, so a contact need not reference an earlier idContactoNavision.
        /// </summary>
        public Nullable<int> idContactoNavisionAnterior { get; set; }
        public string cifnif { get; set; }
        public string mobilePhone { get; set; }
    }
}
