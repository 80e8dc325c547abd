-- Schema of the central MariaDB/MySQL database syvodex_web_pro: every table the client reads or
-- writes. The EF tables (24 entity sets of Models/prod/prodModel.*) have the columns that model
-- maps; TEST_COVID and TEST_COVID_TIPOS are read and written by raw SQL in
-- Models/Query/MySQLConnectionByQuery.cs. The only data is the release this build is
-- (Resources/Software.resx, Version), which the main window's update check reads.

CREATE TABLE IF NOT EXISTS `ALMACENES` (
  `idAlmacen` int NOT NULL,
  `nombreAlmacen` varchar(255),
  PRIMARY KEY (`idAlmacen`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `COLEGIADOS_FARMACIAS` (
  `id` int NOT NULL,
  `Desde_Periodo` varchar(255),
  `Colegiado` varchar(255),
  `Farmacia` varchar(255),
  `Hasta_Periodo` varchar(255),
  `Titularidad` varchar(255),
  `timestamp` datetime,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `CONSULTAS_DISPENSACION` (
  `idConsulta` int NOT NULL AUTO_INCREMENT,
  `numFarmacia` varchar(255),
  `nombreFarmacia` varchar(255),
  `telefono` varchar(255),
  `email` varchar(255),
  `movil` varchar(255),
  `nombre` varchar(255),
  `consulta` longtext,
  `fecha` datetime NOT NULL,
  `sip` varchar(255),
  `codigoProducto` varchar(255),
  `comprobadaDispensacion` bool,
  `fechaHoraDispensacion` datetime,
  `fechaModificacion` datetime,
  `isSended` bool,
  `enviadoNAV` bool,
  `emailEnviado` bool,
  PRIMARY KEY (`idConsulta`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `CONSULTAS_DUDAS` (
  `idConsulta` int NOT NULL AUTO_INCREMENT,
  `numFarmacia` varchar(255),
  `nombreFarmacia` varchar(255),
  `telefono` varchar(255),
  `email` varchar(255),
  `movil` varchar(255),
  `nombre` varchar(255),
  `consulta` longtext,
  `fecha` datetime NOT NULL,
  `fechaModificacion` datetime,
  `numAdmin3G` varchar(255),
  `tfno3G` varchar(255),
  `numAdminADSL` varchar(255),
  `tfnoADSL` varchar(255),
  `tipoDeConsulta` int,
  `isSended` bool,
  `enviadoNAV` bool,
  `emailEnviado` bool,
  PRIMARY KEY (`idConsulta`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `CONTACTOS_NAVISION` (
  `idContactoNavision` int NOT NULL,
  `pass` varchar(255),
  `pin` varchar(255),
  `nombre` varchar(255),
  `email` varchar(255),
  `subtipo` varchar(255),
  `direccion` varchar(255),
  `ciudad` varchar(255),
  `telefono` varchar(255),
  `provincia` varchar(255),
  `almacen` varchar(255),
  `fechaUltimoAcceso` datetime,
  `fechaRegistro` datetime,
  `telefonoADSL` varchar(255),
  `numAdmADSL` varchar(255),
  `fechaAccesoSyvodexWin` datetime,
  `SyvodexWIN_Version` float,
  `idZonaHoraria` varchar(255),
  `qr` longtext,
  `codigoPostal` varchar(255),
  `token` longtext,
  `fechaCreacionToken` datetime,
  `tokenFirma` longtext,
  `idContactoNavisionAnterior` int,
  `cifnif` varchar(255),
  `mobilePhone` varchar(255),
  PRIMARY KEY (`idContactoNavision`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `MAIL_NOTIFICACIONES` (
  `idNotificacion` int NOT NULL,
  `email` varchar(255),
  `activo` bool NOT NULL,
  PRIMARY KEY (`idNotificacion`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `MAIL_NOTIFICACIONES_TIPOS_EMAIL` (
  `idNotificacion` int NOT NULL,
  `idTipoEmail` int NOT NULL,
  PRIMARY KEY (`idNotificacion`, `idTipoEmail`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `MAIL_TIPOS_EMAIL` (
  `idTipoEmail` int NOT NULL,
  `nombre` varchar(255),
  `idPlantilla` int,
  `asunto` varchar(255),
  `prioridad` smallint NOT NULL,
  `idCuenta` int,
  PRIMARY KEY (`idTipoEmail`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PETICIONES_CABECERA` (
  `idPeticion` int NOT NULL AUTO_INCREMENT,
  `contacto_Navision` int NOT NULL,
  `fechaPeticion` datetime,
  `isSended` bool,
  `almacen` varchar(255),
  `emailEnviado` bool,
  `fechaModificacion` datetime,
  PRIMARY KEY (`idPeticion`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PETICIONES_LINEAS` (
  `idPeticion` int NOT NULL,
  `idProducto` int NOT NULL,
  `cantidad` int NOT NULL,
  PRIMARY KEY (`idPeticion`, `idProducto`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PETICIONES_PRODUCTOS` (
  `id` int NOT NULL,
  `numArticulo` varchar(255),
  `desc` varchar(255),
  `unidad` varchar(255),
  `multiplo` tinyint,
  `borradoLogico` bool,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PREGUNTAS_FRECUENTES_TIPOS` (
  `idTipoPregunta` int NOT NULL,
  `nombre` varchar(255),
  `introduccion` longtext,
  PRIMARY KEY (`idTipoPregunta`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN` (
  `id` int NOT NULL,
  `Version` float NOT NULL,
  `dateRelease` datetime,
  `link` longtext,
  `testMode` bool,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO `_COFAWIN` (`id`, `Version`, `testMode`) VALUES (1, 1.0, 0);

CREATE TABLE IF NOT EXISTS `CATEGORIAS_PRODUCTOS` (
  `idCategoria` int NOT NULL,
  `nombre` varchar(255),
  `orden` int,
  PRIMARY KEY (`idCategoria`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `TEXTOS` (
  `idTexto` int NOT NULL,
  `variable` varchar(255),
  `valor` longtext,
  `descripcion` longtext,
  `tipoContenido` varchar(255),
  PRIMARY KEY (`idTexto`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `HISTORIAL_CAMBIOS_PRODUCTOS` (
  `id` int NOT NULL,
  `fecha` datetime NOT NULL,
  `codesp` varchar(255),
  `esnuevo` bool NOT NULL,
  `esborrado` bool NOT NULL,
  `cambios` longtext,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN_VARS` (
  `id` int NOT NULL,
  `Nomenclator_Dias_Notificaciones` int,
  `Desc` varchar(255),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN_MAPEO_CAMPOS` (
  `id` int NOT NULL,
  `Nombre_campo` varchar(255),
  `Descripcion_usuario` varchar(255),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN_TESTERS` (
  `id` int NOT NULL,
  `colegiado` int NOT NULL,
  `softDelete` bool NOT NULL,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN_TOASTS_USER_DATE` (
  `id` int NOT NULL AUTO_INCREMENT,
  `colegiado` varchar(255),
  `fecha_ultimo_aviso` datetime,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PRODUCTOS_CAMBIOS_PRECIO` (
  `codProducto` varchar(255) NOT NULL,
  `cambiosPrecioPVPIva` decimal(10,2),
  `cambiosPrecioFechaCambio` datetime NOT NULL,
  PRIMARY KEY (`codProducto`, `cambiosPrecioFechaCambio`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `_COFAWIN_NOMENCLATOR` (
  `Id` int NOT NULL,
  `Categoria` varchar(255),
  `CodigoPF` varchar(255),
  `Descripcion` varchar(255),
  `PF` varchar(255),
  `CodigoNacional` varchar(255),
  `NombreComercial` varchar(255),
  `Cambio` varchar(255),
  `PrecioFacturacion` varchar(255),
  `NuevoPrecio` varchar(255),
  `Situacion` varchar(255),
  `NoSustituible` varchar(255),
  `ProblemasSuministro` varchar(255),
  `FaltaSegunCismed` varchar(255),
  `MasInfo` longtext,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PREGUNTAS_FRECUENTES` (
  `idPreguntaFrecuente` int NOT NULL,
  `pregunta` longtext,
  `respuesta` longtext,
  `orden` int,
  `idTipoPregunta` int,
  `idCategoria` int,
  `softDelete` bool,
  PRIMARY KEY (`idPreguntaFrecuente`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `PRODUCTOS` (
  `idProducto` int NOT NULL,
  `nombre` varchar(255),
  `idCategoria` int,
  `codpresfarma` varchar(255),
  `descripcionpf` varchar(255),
  `codesp` varchar(255),
  `descripcionprod` varchar(255),
  `descripcion2` varchar(255),
  `preciofacturacion` decimal(10,2),
  `fecha_preciofacturacion` datetime,
  `precioreferencia` decimal(10,2),
  `pvpiva` decimal(10,2),
  `preciomenoroficial` decimal(10,2),
  `preciomenorajustado` decimal(10,2),
  `preciobajo` decimal(10,2),
  `situacion` varchar(255),
  `distribucioncomercial` varchar(255),
  `desc_pfarma` varchar(255),
  `descripcion` longtext,
  `preciomaximofinanciacion` decimal(10,2),
  `financiacion` varchar(255),
  `aportacion` varchar(255),
  `visado` varchar(255),
  `caducidadendias` varchar(255),
  `formafarmaceutica` varchar(255),
  `viaadministracion` varchar(255),
  `materiaprima` longtext,
  `excipiente` longtext,
  `cantidadunitaria` int,
  `unidadcantidad` varchar(255),
  `cambiosPrecioPVPIva` decimal(10,2),
  `cambiosPrecioFechaCambio` datetime,
  `problemasSuministroFechaInicio` datetime,
  `problemasSuministroFechaFin` datetime,
  `problemasSuministroObservaciones` longtext,
  `faltasCismed` varchar(255),
  `noSustituible` varchar(255),
  `cambios` longtext,
  PRIMARY KEY (`idProducto`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `TEST_COVID` (
  `idTestCovid` int NOT NULL AUTO_INCREMENT,
  `entidad` varchar(255),
  `idOrigen` varchar(255),
  `origen` varchar(255),
  `tipoCentro` varchar(255),
  `fechaMuestra` datetime,
  `farmaceutico` varchar(255),
  `colegiado` varchar(255),
  `apellido1` varchar(255),
  `apellido2` varchar(255),
  `nombre` varchar(255),
  `fNacimiento` datetime,
  `sip` varchar(255),
  `dni` varchar(255),
  `pasaporte` varchar(255),
  `telefono` varchar(255),
  `correo` varchar(255),
  `ingresadoHospital` varchar(255),
  `sintomas` varchar(255),
  `ocupacion` varchar(255),
  `tipoMuestra` varchar(255),
  `test` varchar(255),
  `testRapido` varchar(255),
  `nomComercial` varchar(255),
  `resultado` varchar(255),
  `denominacionFarmacia` varchar(255),
  `sexo` varchar(255),
  `municipioResidencia` varchar(255),
  `codigoPostal` varchar(255),
  `ct` varchar(255),
  `horaTomaMuestra` varchar(255),
  `fechaObtencionResultado` datetime,
  `horaResultado` varchar(255),
  `fabricante` varchar(255),
  `varianteBuscada` varchar(255),
  `varianteLocalizada` varchar(255),
  `fechaExpedicion` datetime,
  PRIMARY KEY (`idTestCovid`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `TEST_COVID_TIPOS` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `nombre` varchar(255),
  `softDelete` bool,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
