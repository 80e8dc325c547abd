/*
 * Shared constants: type and category codes, layout sizes, folder names and the application file
 * name.
 */
namespace CaldaVel.Utils
{
    public static class Constants
    {
        /// <summary>
        /// The codes are not in sequence, and the mail types use 12 to 18.
        /// </summary>
        public const int TipoDudaIncidencia = 1;
        public const int TipoNoConexion = 2;
        public const int TipoDisposicionPerdida = 3;
        public const int TipoMailSinConexion = 14;
        public const int TipoMailDispensacion = 13;
        public const int TipoMaildudaIncidencia = 12;
        public const int TipoMailPeticiones = 18;


        public const int CategoriaGeneralidades = 5;

        /// <summary>
        /// The semi-open height is 60 greater than the closed height.
        /// </summary>
        public const double semiOpenHeight = 285;
        public const double closeHeight = 225;
        public const double DifScrollV = 0;
        public const double DifGrid = 20;

        public const string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";

        public const string FolderSqlite = "SqLite";
        public const string UpdateFolder = "Updates";
        /// <summary>
        /// Joined, `AppName` and `AppExtension` give "CaldaVel.exe".
        /// </summary>
        public const string AppName = "CaldaVel";
        public const string AppExtension = ".exe";

    }
}
