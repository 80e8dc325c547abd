/*
 * Requestable product with numArticulo, desc, unidad and an optional sbyte multiplo, whose range
 * is -128 to 127.
 */
namespace CaldaVel.Models.prod
{
    using System;
    using System.Collections.Generic;
    
    public partial class PETICIONES_PRODUCTOS
    {
        public PETICIONES_PRODUCTOS()
        {
            this.PETICIONES_LINEAS = new HashSet<PETICIONES_LINEAS>();
        }
    
        public int id { get; set; }
        public string numArticulo { get; set; }
        public string desc { get; set; }
        public string unidad { get; set; }
        public Nullable<sbyte> multiplo { get; set; }
        /// <summary>
        /// borradoLogico can be null, so a filter of != true keeps null rows while == false drops
        /// them.
        /// </summary>
        public Nullable<bool> borradoLogico { get; set; }
    
        public virtual ICollection<PETICIONES_LINEAS> PETICIONES_LINEAS { get; set; }
    }
}
