namespace CaldaVel.DTO
{
    /// <summary>
    /// Registration of a tester by number; both values are kept as text.
    /// </summary>
    public class TestersDTO
    {  
        public string id { get; set; } // Id de la tabla testers
        public string colegiado { get; set; } // Num de colegiado
    }
}
