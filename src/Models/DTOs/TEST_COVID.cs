/*
 * Record of one test entry with personal, pharmacy and result fields, built through one of three
 * constructors. The parameterless one sets only sip, resultado, fabricante and fechaExpedicion,
 * leaving the other strings null and the other dates at DateTime.MinValue. The eight-argument one
 * takes identifiers, result, manufacturer and issue date from the caller and fills every remaining
 * field with fixed text, fixed dates, the current time or empty strings. The full constructor
 * copies all 36 arguments in declaration order. None of them sets idTestCovid, which stays 0.
 */
using System;

namespace CaldaVel.Models.DTOs
{
    public class TEST_COVID
    {
        public int idTestCovid { get; set; }
	    public string entidad { get; set; }
	    public string idOrigen { get; set; }
	    public string origen { get; set; }
	    public string tipoCentro { get; set; }
	    public DateTime fechaMuestra { get; set; }
	    public string farmaceutico { get; set; }
	    public string colegiado { get; set; }
	    public string apellido1 { get; set; }
	    public string apellido2 { get; set; }
	    public string nombre { get; set; }
	    public DateTime fNacimiento { get; set; }
	    public string sip { get; set; }
	    public string dni { get; set; }
	    public string pasaporte { get; set; }
	    public string telefono { get; set; }
	    public string correo { get; set; }
	    public string ingresadoHospital { get; set; }
	    public string sintomas { get; set; }
	    public string ocupacion { get; set; }
	    public string tipoMuestra { get; set; }
	    public string test { get; set; }
	    public string testRapido { get; set; }
	    public string nomComercial { get; set; }
	    public string resultado { get; set; }
	    public string denominacionFarmacia { get; set; }
	    public string sexo { get; set; }
	    public string municipioResidencia { get; set; }
	    public string codigoPostal { get; set; }
	    public string ct { get; set; }
	    public string horaTomaMuestra { get; set; }
	    public DateTime fechaObtencionResultado { get; set; }
	    public string horaResultado { get; set; }
	    public string fabricante { get; set; }
	    public string varianteBuscada { get; set; }
	    public string varianteLocalizada { get; set; }
	    public DateTime fechaExpedicion { get; set; }

	    /// <summary>
	    /// fechaExpedicion gets 1900-01-01 here, which differs both from DateTime.MinValue and from
	    /// the 1990-01-01 the eight-argument constructor uses for other dates, so a check for an
	    /// unset date must know which constructor ran.
	    /// </summary>
	    public TEST_COVID()
	    {
		    sip = "";
		    fechaExpedicion = new DateTime(1900, 1, 1);
		    resultado = "";
		    fabricante = "";
	    }

	    public TEST_COVID(string _idOrigen, string _origen, string _sip, string _farmaceutico, string _colegiado, DateTime _fExpedición, string _resultado, string _fabricante)
	    {
		    int numOrigen;
		    // A numeric, non-zero input is reparsed before the prefix is added, so "0042" becomes
		    // "3_42" and " 7" becomes "3_7", while "0", "abc" or an out-of-range number keep their
		    // original text ("3_0", "3_abc"), and a null _idOrigen gives "3_".
		    idOrigen = "3_" + (int.TryParse(_idOrigen, out numOrigen) && numOrigen != 0 ? numOrigen.ToString() : _idOrigen);
		    entidad = "51003";
            origen = _origen;
		    tipoCentro = "F - Farmacia";
		    // fechaMuestra takes the local clock at construction, so two objects built from the
		    // same inputs differ here, while fNacimiento and fechaObtencionResultado get the same
		    // fixed date every time.
		    fechaMuestra = DateTime.Now;
		    farmaceutico = _farmaceutico;
		    colegiado = _colegiado;
		    apellido1 = "DESCONOCIDO";
		    apellido2 = "";
		    nombre = "DESCONOCIDO";
		    fNacimiento = new DateTime(1990, 1, 1);
		    sip = _sip;
		    dni = "";
		    pasaporte = "";
		    telefono = "";
		    correo = "";
		    ingresadoHospital = "N - no";
		    sintomas = "D - Desconocido";
		    ocupacion = "DES - Desconocido";
		    tipoMuestra = "EXU - Exudado nasofaríngeo";
		    test = "AGC - Antígenos";
		    testRapido = "S - Sí";
		    nomComercial = "TEST FARMACIA";
		    resultado = _resultado;
		    denominacionFarmacia = "";
		    sexo = "";
		    municipioResidencia = "";
		    codigoPostal = "";
		    ct = "";
		    horaTomaMuestra = "";
		    fechaObtencionResultado = new DateTime(1990, 1, 1);
		    horaResultado = "";
		    fabricante = _fabricante;
		    varianteBuscada = "";
		    varianteLocalizada = "";
		    fechaExpedicion = _fExpedición;
	    }

	    /// <summary>
	    /// Assigns each argument to the property of the same name, with no defaults or checks; with
	    /// so many adjacent string parameters, two swapped arguments still compile, so callers must
	    /// follow this exact order.
	    /// </summary>
	    public TEST_COVID(string entidad_, string idOrigen_, string origen_, string tipoCentro_, DateTime fechaMuestra_, string farmaceutico_, string colegiado_, string apellido1_, string apellido2_, string nombre_, DateTime fNacimiento_, string sip_, string dni_, string pasaporte_, string telefono_, string correo_, string ingresadoHospital_, string sintomas_, string ocupacion_, string tipoMuestra_, string test_, string testRapido_, string nomComercial_, string resultado_, string denominacionFarmacia_, string sexo_, string municipioResidencia_, string codigoPostal_, string ct_, string horaTomaMuestra_, DateTime fechaObtencionResultado_, string horaResultado_, string fabricante_, string varianteBuscada_, string varianteLocalizada_, DateTime fechaExpedicion_)
	    {
		    entidad = entidad_;
		    idOrigen = idOrigen_;
		    origen = origen_;
		    tipoCentro = tipoCentro_;
		    fechaMuestra = fechaMuestra_;
		    farmaceutico = farmaceutico_;
		    colegiado = colegiado_;
		    apellido1 = apellido1_;
		    apellido2 = apellido2_;
		    nombre = nombre_;
		    fNacimiento = fNacimiento_;
		    sip = sip_;
		    dni = dni_;
		    pasaporte = pasaporte_;
		    telefono = telefono_;
		    correo = correo_;
		    ingresadoHospital = ingresadoHospital_;
		    sintomas = sintomas_;
		    ocupacion = ocupacion_;
		    tipoMuestra = tipoMuestra_;
		    test = test_;
		    testRapido = testRapido_;
		    nomComercial = nomComercial_;
		    resultado = resultado_;
		    denominacionFarmacia = denominacionFarmacia_;
		    sexo = sexo_;
		    municipioResidencia = municipioResidencia_;
		    codigoPostal = codigoPostal_;
		    ct = ct_;
		    horaTomaMuestra = horaTomaMuestra_;
		    fechaObtencionResultado = fechaObtencionResultado_;
		    horaResultado = horaResultado_;
		    fabricante = fabricante_;
		    varianteBuscada = varianteBuscada_;
		    varianteLocalizada = varianteLocalizada_;
		    fechaExpedicion = fechaExpedicion_;
	    }
    }
}
