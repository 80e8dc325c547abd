/*
 * Entity Framework context over the prod database, exposing 24 tables as virtual DbSet properties.
 * Callers create an instance, query or change entities through these sets and save through that
 * same instance; each instance tracks its own changes.
 */
namespace CaldaVel.Models.prod
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class syvodex_web_prodEntities : DbContext
    {
        /// <summary>
        /// The connection is read from the config entry named syvodex_web_prodEntities.
        /// </summary>
        public syvodex_web_prodEntities()
            : base("name=syvodex_web_prodEntities")
        {
        }
    
        /// <summary>
        /// Throwing here keeps Code First from deriving a model from the entity classes; the
        /// context works only with a model supplied through the named connection string, and a bare
        /// connection string makes model creation fail with this exception.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Every set is virtual, so a subclass or test double can replace it.
        /// </summary>
        public virtual DbSet<ALMACENES> ALMACENES { get; set; }
        public virtual DbSet<COLEGIADOS_FARMACIAS> COLEGIADOS_FARMACIAS { get; set; }
        public virtual DbSet<CONSULTAS_DISPENSACION> CONSULTAS_DISPENSACION { get; set; }
        public virtual DbSet<CONSULTAS_DUDAS> CONSULTAS_DUDAS { get; set; }
        public virtual DbSet<CONTACTOS_NAVISION> CONTACTOS_NAVISION { get; set; }
        public virtual DbSet<MAIL_NOTIFICACIONES> MAIL_NOTIFICACIONES { get; set; }
        public virtual DbSet<MAIL_NOTIFICACIONES_TIPOS_EMAIL> MAIL_NOTIFICACIONES_TIPOS_EMAIL { get; set; }
        public virtual DbSet<MAIL_TIPOS_EMAIL> MAIL_TIPOS_EMAIL { get; set; }
        public virtual DbSet<PETICIONES_CABECERA> PETICIONES_CABECERA { get; set; }
        public virtual DbSet<PETICIONES_LINEAS> PETICIONES_LINEAS { get; set; }
        public virtual DbSet<PETICIONES_PRODUCTOS> PETICIONES_PRODUCTOS { get; set; }
        public virtual DbSet<PREGUNTAS_FRECUENTES_TIPOS> PREGUNTAS_FRECUENTES_TIPOS { get; set; }
        public virtual DbSet<C_COFAWIN> C_COFAWIN { get; set; }
        public virtual DbSet<CATEGORIAS_PRODUCTOS> CATEGORIAS_PRODUCTOS { get; set; }
        public virtual DbSet<TEXTOS> TEXTOS { get; set; }
        public virtual DbSet<HISTORIAL_CAMBIOS_PRODUCTOS> HISTORIAL_CAMBIOS_PRODUCTOS { get; set; }
        public virtual DbSet<C_COFAWIN_VARS> C_COFAWIN_VARS { get; set; }
        public virtual DbSet<C_COFAWIN_MAPEO_CAMPOS> C_COFAWIN_MAPEO_CAMPOS { get; set; }
        public virtual DbSet<C_COFAWIN_TESTERS> C_COFAWIN_TESTERS { get; set; }
        public virtual DbSet<C_COFAWIN_TOASTS_USER_DATE> C_COFAWIN_TOASTS_USER_DATE { get; set; }
        public virtual DbSet<PRODUCTOS_CAMBIOS_PRECIO> PRODUCTOS_CAMBIOS_PRECIO { get; set; }
        public virtual DbSet<C_COFAWIN_NOMENCLATOR> C_COFAWIN_NOMENCLATOR { get; set; }
        public virtual DbSet<PREGUNTAS_FRECUENTES> PREGUNTAS_FRECUENTES { get; set; }
        /// <summary>
        /// With no using for the DTOs namespace, PRODUCTOS here means the prod PRODUCTOS entity,
        /// not the DTO of the same name.
        /// </summary>
        public virtual DbSet<PRODUCTOS> PRODUCTOS { get; set; }
    }
}
