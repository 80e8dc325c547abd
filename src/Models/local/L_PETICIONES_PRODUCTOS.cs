/*
 * Local product that request lines refer to, with numArticulo and desc; its constructor gives an
 * empty L_PETICIONES_LINEAS set, so lines can be added without a null check.
 */
namespace CaldaVel.Models.local
{
    using System.Collections.Generic;
    
    public partial class L_PETICIONES_PRODUCTOS
    {
        public L_PETICIONES_PRODUCTOS()
        {
            this.L_PETICIONES_LINEAS = new HashSet<L_PETICIONES_LINEAS>();
        }
    
        public long id { get; set; }
        public string numArticulo { get; set; }
        public string desc { get; set; }
    
        public virtual ICollection<L_PETICIONES_LINEAS> L_PETICIONES_LINEAS { get; set; }
    }
}
