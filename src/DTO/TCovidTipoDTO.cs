namespace CaldaVel.DTO
{
    /// <summary>
    /// Rapid-test type offered as a selectable option, identified by id.
    /// </summary>
    public class TCovidTipoDTO
    {
        public string id { get; set; } // Id del test covid
        public string nombre { get; set; } // Nombre para mostrar en el combo
    }
}
