/*
 * Request header in the prod database with int keys and two nullable flags, isSended and
 * emailEnviado, each of which can be null, false or true.
 */
namespace CaldaVel.Models.prod
{
    using System;
    using System.Collections.Generic;
    
    public partial class PETICIONES_CABECERA
    {
        public PETICIONES_CABECERA()
        {
            // The empty HashSet lets lines be added to a new header straight away; it compares by
            // reference, so separate line objects with the same ids are all kept.
            this.PETICIONES_LINEAS = new HashSet<PETICIONES_LINEAS>();
        }
    
        public int idPeticion { get; set; }
        public int contacto_Navision { get; set; }
        public Nullable<System.DateTime> fechaPeticion { get; set; }
        public Nullable<bool> isSended { get; set; }
        public string almacen { get; set; }
        public Nullable<bool> emailEnviado { get; set; }
        public Nullable<System.DateTime> fechaModificacion { get; set; }
    
        public virtual ICollection<PETICIONES_LINEAS> PETICIONES_LINEAS { get; set; }
    }
}
