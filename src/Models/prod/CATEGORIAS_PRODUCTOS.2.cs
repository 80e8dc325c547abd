namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class CATEGORIAS_PRODUCTOS
    {
        /// <summary>
        /// Category entity; orden sets display order and can be null.
        /// </summary>
        public int idCategoria { get; set; }
        public string nombre { get; set; }
        public Nullable<int> orden { get; set; }
    }
}
