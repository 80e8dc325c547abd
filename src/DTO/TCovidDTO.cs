namespace CaldaVel.DTO
{
    /// <summary>
    /// One rapid-test result for a patient; every field, including the sample date, is plain text
    /// with no parsing or checking.
    /// </summary>
    public class TCovidDTO
    {
        public string Sip { get; set; } // Sip del paciente
        public string FechaMuestra { get; set; } // Fecha de la muestra
        public string Fabricante { get; set; } // Marca del test covid
        public string Resultado { get; set; } // Resultado (+,-)  
    }
}
