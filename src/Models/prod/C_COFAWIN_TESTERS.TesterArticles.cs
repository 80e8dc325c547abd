/*
 * Row with no non-nullable column: codigo, articulo_catalogo and articulo_cofawin are all nullable
 * ints next to a nombre string.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN_TESTERS
    {
        public Nullable<int> codigo { get; set; }
        public string nombre { get; set; }
        public Nullable<int> articulo_catalogo { get; set; }
        public Nullable<int> articulo_cofawin { get; set; }
    }
}
