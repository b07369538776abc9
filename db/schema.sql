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

-- Program.cs (DatosEntidades), DALDatosEntidades, DALFactura.GetParamFac, DALSaldosContables.GetFechaUltimaActualizacion.
-- Chart of accounts (tipo: the account's auxiliary account type) and its views.
CREATE TABLE plan_de_cuentas (
    rubro           varchar(20) PRIMARY KEY,
    nombre          varchar(60),
    moneda          varchar(3),
    apertura        char(1),
    tipo            varchar(10),
    tienefechavalor char(1)
);

CREATE TABLE plan_de_cuentas_vistas (
    vista       varchar(10),
    nombrevista varchar(60),
    rubro       varchar(20),
    nombre      varchar(60)
);

CREATE TABLE bases (
    base        varchar(20) PRIMARY KEY,
    nombre      varchar(60),
    formula     varchar(255),
    tipo        varchar(10)
);

CREATE TABLE cuentas_auxiliares (
    tipo        varchar(10) PRIMARY KEY,
    nombre      varchar(60),
    abreviacion varchar(10)
);

-- Customers and suppliers; texto is their free "datos adicionales".
CREATE TABLE codigos (
    codigo      varchar(20) PRIMARY KEY,
    nombre      varchar(60),
    cedula      varchar(20),
    fechanac    date,
    fechaalta   date,
    sexo        char(1),
    ecivil      char(1),
    razonsoc    varchar(60),
    direccion   varchar(60),
    localidad   varchar(40),
    depart      varchar(40),
    pais        varchar(40),
    telefono    varchar(30),
    email       varchar(60),
    fax         varchar(30),
    cpostal     varchar(10),
    mcredito    double precision,
    tcredito    smallint,
    tolcredito  double precision,
    contacto1   varchar(60),
    contacto2   varchar(60),
    formapago   varchar(10),
    lista       varchar(10),
    vendedor    varchar(20),
    exento      char(1),
    exentoiadic char(1),
    comision    double precision,
    ruc         varchar(20),
    dto1        double precision,
    dto2        double precision,
    dto3        double precision,
    habilitado  char(1),
    mfactura    varchar(3),
    tiva        smallint,
    timp        smallint,
    obs1        varchar(60),
    obs2        varchar(60),
    truc        smallint,
    objeto      varchar(20),
    texto       text
);

-- Labels of the codes' codified attributes and additional links, and their values per code.
CREATE TABLE codigos_cfg (
    atributo    smallint,
    texto       varchar(30)
);

CREATE TABLE param_adic_codigos (
    adicional    smallint,
    litadicional varchar(30)
);

CREATE TABLE codigos_atributos (
    codigo      varchar(20),
    atributo    smallint,
    valor       varchar(60)
);

CREATE TABLE codigos_adicionales (
    codigo      varchar(20),
    adicional   smallint,
    valor       varchar(60)
);

-- The codes of each auxiliary account type, and of each economic group.
CREATE TABLE codigos_por_cuenta (
    tipo        varchar(10),
    codigo      varchar(20)
);

CREATE TABLE grupos_economicos (
    grupo       varchar(20),
    codigo      varchar(20)
);

-- Articles (familia: the whole family code; texto: their "datos adicionales"), their units
-- (numero 1 is the principal one), codified attributes, additional links and alternatives.
CREATE TABLE articulos (
    articulo      varchar(20) PRIMARY KEY,
    nombre        varchar(60),
    claveauxiliar varchar(20),
    activo        char(1),
    familia       varchar(20),
    lista         varchar(10),
    atributos     char(1),
    ubicacion     varchar(20),
    partida       char(1),
    fechavto      date,
    abc           char(1),
    zafra         char(1),
    ctrlstock     char(1),
    codigobarras  varchar(30),
    grar          varchar(10),
    nombreext     varchar(120),
    serie         char(1),
    tipovar       varchar(10),
    texto         text
);

CREATE TABLE articulos_unids (
    articulo    varchar(20),
    numero      smallint,
    unidad      varchar(10),
    factor      double precision,
    decimales   smallint
);

CREATE TABLE parstk_atributos (
    atributo    smallint,
    liteatrib   varchar(30)
);

CREATE TABLE parstk_adic (
    adicional   smallint,
    liteadic    varchar(30)
);

CREATE TABLE articulos_atributos (
    articulo    varchar(20),
    atributo    smallint,
    valor       varchar(60)
);

CREATE TABLE articulos_adicionales (
    articulo    varchar(20),
    adicional   smallint,
    valor       varchar(60)
);

CREATE TABLE articulos_alternativos (
    articulo    varchar(20),
    alternativo varchar(20)
);

CREATE TABLE tipos_variedad (
    tipovar     varchar(10) PRIMARY KEY,
    nombre      varchar(60)
);

-- Stock parameters: the lengths of the family, group and subgroup parts of a family code.
CREATE TABLE parstk (
    largofamilia  smallint,
    largogrupo    smallint,
    largosubgrupo smallint
);

CREATE TABLE familias (
    familia     varchar(20) PRIMARY KEY,
    nombre      varchar(60),
    unidad      varchar(10)
);

-- Price lists: one row per list and article, with the current and the previous price.
CREATE TABLE lista_precios (
    lista       varchar(10),
    nombre      varchar(60),
    articulo    varchar(20),
    moneda      varchar(3),
    unidad      varchar(10),
    precio      numeric(18,4),
    fecha       date,
    precioant   numeric(18,4),
    fechaant    date
);

CREATE TABLE paramdoc (
    tipodoc     varchar(10) PRIMARY KEY,
    descpd      varchar(60)
);

CREATE TABLE analisis_estad (
    analisis    varchar(10) PRIMARY KEY,
    nombre      varchar(60),
    cantidad    char(1),
    impmn       char(1),
    imptr       char(1)
);

-- Currencies (tipocambio: the currency's code for exchange rates) and their rates per date.
CREATE TABLE monedas (
    moneda      varchar(3) PRIMARY KEY,
    nombre      varchar(60),
    redondeo    double precision,
    tipocambio  varchar(10)
);

CREATE TABLE tipo_cambio (
    moneda      varchar(3),
    fecha       date,
    tipocambio  double precision
);

-- Company parameters: name and system currency; last update and first day of a fiscal year; billing.
CREATE TABLE param_sistema (
    cliente     varchar(60),
    monesis     varchar(3)
);

CREATE TABLE param_control (
    ultimaact   date,
    iniejer     date
);

CREATE TABLE paramfac (
    litimpadic  varchar(30)
);

-- Due dates of a code, per account, document and book (CONTMN or CONTME).
CREATE TABLE vencimientos (
    rubro        varchar(20),
    codigo       varchar(20),
    documento    varchar(10),
    contabilidad varchar(6),
    fecha        date
);

-- Contacts of companies, by category.
CREATE TABLE contactos (
    empresa     varchar(20),
    contacto    varchar(20),
    nombre      varchar(60),
    categoria   varchar(10),
    telefono    varchar(30),
    email       varchar(60)
);

CREATE TABLE formas_pago (
    formapago   varchar(10) PRIMARY KEY,
    nombre      varchar(60)
);

CREATE TABLE horarios (
    horario     varchar(10) PRIMARY KEY,
    nombre      varchar(60),
    desde       varchar(5),
    hasta       varchar(5)
);

-- Scales: steps from and to an amount with their percentage.
CREATE TABLE escaldt (
    escala      varchar(10),
    desde       double precision,
    hasta       double precision,
    porcentaje  double precision
);

-- The users' name, phone and e-mail in the company.
CREATE TABLE datos_usuarios (
    usuario     varchar(30) PRIMARY KEY,
    nombre      varchar(60),
    telefono    varchar(30),
    email       varchar(60)
);
