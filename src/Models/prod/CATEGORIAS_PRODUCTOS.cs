/*
 * Product category with a nullable orden and the products that belong to it.
 */
namespace CaldaVel.Models.prod {
    using System;
    using System.Collections.Generic;
    
    public partial class CATEGORIAS_PRODUCTOS
    {
        /// <summary>
        /// The constructor starts PRODUCTOS as an empty HashSet, so a new category has a non-null
        /// collection to add to.
        /// </summary>
        public CATEGORIAS_PRODUCTOS()
        {
            this.PRODUCTOS = new HashSet<PRODUCTOS>();
        }
    
        public int idCategoria { get; set; }
        public string nombre { get; set; }
        public Nullable<int> orden { get; set; }
    
        public virtual ICollection<PRODUCTOS> PRODUCTOS { get; set; }
    }
}
