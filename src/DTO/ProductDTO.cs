/*
 * Plain data holder for one product line: its id, article number, description, unit code, ordering
 * multiple and quantity.
 */
namespace CaldaVel.DTO
{
    public class ProductDTO
    {
        public int      idProduct     {get;set;} // id
        public string   numArticulo   {get;set;} // Num Articulo
        public string   desc          {get;set;}
        public string   unidad        {get;set;} // cd unidad
        public int      multiplo      {get;set;} // multiplo
        public int      cantidad      {get;set;}
    }
}
