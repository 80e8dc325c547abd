-- Schema of the local SQLite database (COFALOCAL.db): the 8 tables of Models/local/localModel.*.
-- Run when the local file is missing. Keys are set by the code, none is generated.

CREATE TABLE IF NOT EXISTS "L_CONSULTAS_DISPENSACION" (
  "idConsulta" integer NOT NULL,
  "numFarmacia" nvarchar(255),
  "nombreFarmacia" nvarchar(255),
  "telefono" nvarchar(255),
  "email" nvarchar(255),
  "movil" nvarchar(255),
  "nombre" nvarchar(255),
  "consulta" text,
  "fecha" datetime NOT NULL,
  "sip" nvarchar(255),
  "codigoProducto" nvarchar(255),
  "comprobadaDispensacion" bit NOT NULL,
  "fechaHoraDispensacion" datetime,
  "isSended" bit NOT NULL,
  PRIMARY KEY ("idConsulta")
);

CREATE TABLE IF NOT EXISTS "L_CONSULTAS_DUDAS" (
  "idConsulta" integer NOT NULL,
  "numFarmacia" nvarchar(255),
  "nombreFarmacia" nvarchar(255),
  "telefono" nvarchar(255),
  "email" nvarchar(255),
  "movil" nvarchar(255),
  "nombre" nvarchar(255),
  "consulta" text,
  "fecha" datetime NOT NULL,
  "isSended" bit NOT NULL,
  "telefonoADSL" nvarchar(255),
  "nAdminADSL" nvarchar(255),
  "tipoConsulta" integer,
  PRIMARY KEY ("idConsulta")
);

CREATE TABLE IF NOT EXISTS "L_PETICIONES_CABECERA" (
  "idPeticion" integer NOT NULL,
  "contacto_Navision" integer NOT NULL,
  "fechaPeticion" datetime,
  "isSended" bit,
  "almacen" nvarchar(255),
  PRIMARY KEY ("idPeticion")
);

CREATE TABLE IF NOT EXISTS "L_PETICIONES_LINEAS" (
  "idPeticion" integer NOT NULL,
  "idProducto" integer NOT NULL,
  "cantidad" integer NOT NULL,
  PRIMARY KEY ("idPeticion", "idProducto")
);

CREATE TABLE IF NOT EXISTS "L_PETICIONES_PRODUCTOS" (
  "id" integer NOT NULL,
  "numArticulo" nvarchar(255),
  "desc" nvarchar(255),
  PRIMARY KEY ("id")
);

CREATE TABLE IF NOT EXISTS "L_PREGUNTAS_FRECUENTES" (
  "idPreguntaFrecuente" integer NOT NULL,
  "pregunta" text,
  "respuesta" text,
  "orden" integer,
  PRIMARY KEY ("idPreguntaFrecuente")
);

CREATE TABLE IF NOT EXISTS "L_SYSTEM" (
  "id" integer NOT NULL,
  "lastUpdate" nvarchar(255),
  "dudasUpdated" integer,
  "dispensacionesUpdated" integer,
  "peticionesUpdated" integer,
  PRIMARY KEY ("id")
);

CREATE TABLE IF NOT EXISTS "L_USUARIOS" (
  "idContactoNavision" integer NOT NULL,
  "nombre" nvarchar(255),
  "pin" nvarchar(255),
  "pass" nvarchar(255),
  "email" nvarchar(255),
  "telefono" nvarchar(255),
  "movil" nvarchar(255),
  "direccion" nvarchar(255),
  "ciudad" nvarchar(255),
  "telefonoADSL" nvarchar(255),
  "nAdminADSL" nvarchar(255),
  "isLoggued" bit,
  "idFarmaciaUser" nvarchar(255),
  "nombreFarmaciaUser" nvarchar(255),
  "emailFarmaciaUser" nvarchar(255),
  PRIMARY KEY ("idContactoNavision")
);
