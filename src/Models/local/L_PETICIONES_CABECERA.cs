/*
 * Local request header with a long idPeticion, nullable date and isSended, and its lines held in
 * L_PETICIONES_LINEAS.
 */
namespace CaldaVel.Models.local
{
    using System;
    using System.Collections.Generic;
    
    public partial class L_PETICIONES_CABECERA
    {
        public L_PETICIONES_CABECERA()
        {
            // The empty HashSet lets lines be added to a new header without a null check; it
            // compares by reference, so two separate line objects with equal ids are both kept.
            this.L_PETICIONES_LINEAS = new HashSet<L_PETICIONES_LINEAS>();
        }
    
        public long idPeticion { get; set; }
        public long contacto_Navision { get; set; }
        public Nullable<System.DateTime> fechaPeticion { get; set; }
        public Nullable<bool> isSended { get; set; }
        public string almacen { get; set; }
    
        public virtual ICollection<L_PETICIONES_LINEAS> L_PETICIONES_LINEAS { get; set; }
    }
}
