-- The company database's tables, in their plainest form (PostgreSQL).

-- Numbering sequences: settings per sequence, last number per sequence and store.
CREATE TABLE tipo_numerador (
    docnumera   varchar(10) PRIMARY KEY,
    des         varchar(60),
    numeracion  smallint,
    local       char(1)
);

CREATE TABLE numerador (
    docnumera   varchar(10),
    local       varchar(10),
    ultnro      integer,
    ultfecha    date
);

-- Automatic actions: variables in, request marker, result state and result variables.
CREATE TABLE accipar (
    transaccion varchar(30),
    nombre      varchar(60),
    tipo        char(1),
    valor       varchar(255)
);

CREATE TABLE accimarc (
    fecha       date,
    hora        integer,
    terminal    varchar(10),
    rutina      varchar(60),
    transaccion varchar(30),
    tiporutina  varchar(10)
);

CREATE TABLE accierr (
    transaccion varchar(30),
    retorno     varchar(255),
    datosret    varchar(255)
);

CREATE TABLE accipars (
    transaccion varchar(30),
    nombre      varchar(60),
    tipo        char(1),
    valor       varchar(255)
);

-- DatosSistema.cs, Paginacion.cs, Boletas.cs
-- Stock deposits (paged as the entity depositos).
CREATE TABLE parstk_dep (
    codigo      varchar(10) PRIMARY KEY,
    nombre      varchar(60)
);

-- Service tickets: customer, technician, date, minutes worked, billing type, contract, billed S/N.
CREATE TABLE boletas (
    boleta      integer PRIMARY KEY,
    cliente     varchar(20),
    tecnico     varchar(20),
    fecha       date,
    minutos     integer,
    facturacion varchar(10),
    contrato    varchar(20),
    facturada   char(1) DEFAULT 'N'
);
