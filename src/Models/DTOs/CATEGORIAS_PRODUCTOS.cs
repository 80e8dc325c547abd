/*
 * Plain category holder with an idCategoria, a nombre and an optional orden, filled through either
 * constructor.
 */
using System;

namespace CaldaVel.Models.DTOs
{
    public class CATEGORIAS_PRODUCTOS
    {
        public int idCategoria { get; set; }
        public string nombre { get; set; }
        public Nullable<int> orden { get; set; }
        /// <summary>
        /// Takes orden_ as a plain int, so objects built here never have a null orden; only the
        /// parameterless constructor leaves it null and nombre unset.
        /// </summary>
        public CATEGORIAS_PRODUCTOS(int idCategoria_, string nombre_, int orden_)
        {
            idCategoria = idCategoria_;
            nombre = nombre_;
            orden = orden_;
        }
        public CATEGORIAS_PRODUCTOS() { }
    }
}
