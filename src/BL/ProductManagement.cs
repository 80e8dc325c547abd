/*
 * Converts between product request rows and the `ProductDTO` objects used for editing quantities,
 * and back into order lines. `mapperProduct` builds DTOs with a zero quantity. Once quantities are
 * set, `getConsultaLineasProd` or `getConsultaLineasLocal` turns the same DTO list into line rows
 * for the prod or the local model, all tied to one request id.
 */
using CaldaVel.DTO;
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using System;
using System.Collections.Generic;

namespace CaldaVel.BL
{
    public static class ProductManagement
    {
        /// <summary>
        /// Each row becomes one DTO, in the same order, so the list index matches the source row.
        /// </summary>
        public static List<ProductDTO> mapperProduct(List<PETICIONES_PRODUCTOS> products)
        {
            List<ProductDTO> localProducts = new List<ProductDTO>();

            foreach (PETICIONES_PRODUCTOS p in products)
            {
                ProductDTO productLocal = new ProductDTO();
                productLocal.idProduct = p.id;
                productLocal.unidad = p.unidad;
                // If `multiplo` cannot be converted, this throws and the whole mapping fails, with
                // no partial list returned.
                productLocal.multiplo = Convert.ToInt32(p.multiplo);
                productLocal.numArticulo = p.numArticulo;
                productLocal.desc = p.desc;
                // Quantity always starts at 0, so the caller must fill it in before building
                // lines.
                productLocal.cantidad = 0;
                localProducts.Add(productLocal);
                
            }
            return localProducts;
        }

        /// <summary>
        /// Every DTO gives one line, including those whose quantity is still 0. A request id of 5
        /// with three DTOs gives three lines, each with `idPeticion` 5.
        /// </summary>
        public static List<PETICIONES_LINEAS> getConsultaLineasProd( int idPeticion, List<ProductDTO> list)
        {
            List<PETICIONES_LINEAS> listLineasProd = new List<PETICIONES_LINEAS>();
            foreach (var product in list)
            {
                PETICIONES_LINEAS line = new PETICIONES_LINEAS();
                line.idPeticion = idPeticion;
                line.idProducto = product.idProduct;
                line.cantidad = product.cantidad;
                listLineasProd.Add(line);
            }

            return listLineasProd;
        }

        /// <summary>
        /// This works like `getConsultaLineasProd` but fills the local `L_PETICIONES_LINEAS` type.
        /// </summary>
        public static List<L_PETICIONES_LINEAS> getConsultaLineasLocal(int idPeticion,List<ProductDTO> list)
        {
            List<L_PETICIONES_LINEAS> listLineasLocal = new List<L_PETICIONES_LINEAS>();
            foreach (var product in list)
            {
                L_PETICIONES_LINEAS line = new L_PETICIONES_LINEAS();
                line.idPeticion = idPeticion;
                line.idProducto = product.idProduct;
                line.cantidad = product.cantidad;
                listLineasLocal.Add(line);
            }

            return listLineasLocal;
        }
    }
}
