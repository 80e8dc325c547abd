namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN_TESTERS
    {
        /// <summary>
        /// Pairs a tester code with catalogue and source article numbers.
        /// </summary>
        public Nullable<int> codigo { get; set; }
        public string nombre { get; set; }
        public Nullable<int> articulo_catalogo { get; set; }
        public Nullable<int> articulo_cofawin { get; set; }
    }
}
