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

-- StockFisico.cs, StockValorado.cs: stock parameters, states, lots, the monthly closed stock (each
-- month's movement, mes = the month's first day) and the day movements, per state, balance type
-- (0 = the state's own stock), article, deposit and lot, in units and valued in MN, ME and TR.
CREATE TABLE parstk (
    fulcpstk    date
);

CREATE TABLE parstk_est (
    estado        varchar(10),
    abiertodep    char(1),
    abiertodepval char(1)
);

CREATE TABLE partidas (
    articulo    varchar(20),
    partida     varchar(20),
    descripcion varchar(60),
    vencimiento date
);

CREATE TABLE stock_mes (
    estado      varchar(10),
    tiposaldo   smallint DEFAULT 0,
    articulo    varchar(20),
    deposito    varchar(10),
    partida     varchar(20) DEFAULT '',
    mes         date,
    cantidad    numeric(14,3),
    importemn   numeric(14,2) DEFAULT 0,
    importeme   numeric(14,2) DEFAULT 0,
    importetr   numeric(14,2) DEFAULT 0
);

CREATE TABLE stock_mov (
    estado      varchar(10),
    tiposaldo   smallint DEFAULT 0,
    articulo    varchar(20),
    deposito    varchar(10),
    partida     varchar(20) DEFAULT '',
    fecha       date,
    cantidad    numeric(14,3),
    importemn   numeric(14,2) DEFAULT 0,
    importeme   numeric(14,2) DEFAULT 0,
    importetr   numeric(14,2) DEFAULT 0
);
