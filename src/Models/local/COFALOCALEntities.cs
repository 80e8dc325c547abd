/*
 * Entity Framework context over the local database, exposing eight tables as DbSet properties;
 * each instance keeps its own connection and change tracking.
 */
namespace CaldaVel.Models.local
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class COFALOCALEntities : DbContext
    {
        public COFALOCALEntities()
            : base("name=COFALOCALEntities")
        {
        }
    
        /// <summary>
        /// Throwing here stops Code First from building a model, so the context only works when the
        /// connection string named in the constructor supplies the model metadata.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<L_CONSULTAS_DISPENSACION> L_CONSULTAS_DISPENSACION { get; set; }
        public virtual DbSet<L_CONSULTAS_DUDAS> L_CONSULTAS_DUDAS { get; set; }
        public virtual DbSet<L_PETICIONES_CABECERA> L_PETICIONES_CABECERA { get; set; }
        public virtual DbSet<L_PETICIONES_LINEAS> L_PETICIONES_LINEAS { get; set; }
        public virtual DbSet<L_PETICIONES_PRODUCTOS> L_PETICIONES_PRODUCTOS { get; set; }
        public virtual DbSet<L_PREGUNTAS_FRECUENTES> L_PREGUNTAS_FRECUENTES { get; set; }
        public virtual DbSet<L_SYSTEM> L_SYSTEM { get; set; }
        public virtual DbSet<L_USUARIOS> L_USUARIOS { get; set; }
    }
}
