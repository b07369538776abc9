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
    ultnro      integer NOT NULL DEFAULT 0,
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

-- CalculoVirtualDotNet.cs, CalculoVirtualAuxiliar.cs: documents with their lines, payments and links,
-- and the parameters their totals are worked out with.
CREATE TABLE facturas_cabezal (
    fecha date,
    tipodoc varchar(4) DEFAULT '',
    numero integer,
    serie varchar(5),
    anulada char(1),
    contabilizada char(1),
    cumplido char(1),
    impresa char(1),
    stock char(1),
    impunuevo char(1),
    exentoiva char(1),
    exentoimpadic char(1),
    exentoimp3 char(1),
    exentoimp4 char(1),
    asiento integer,
    cantcuotas integer,
    cantvenc integer,
    decprecio integer,
    hora integer,
    lineas smallint,
    cliente varchar(60) DEFAULT '',
    nombre varchar(60) DEFAULT '',
    razonsocial varchar(60) DEFAULT '',
    ruc varchar(60) DEFAULT '',
    cedula varchar(60) DEFAULT '',
    direccion varchar(60) DEFAULT '',
    localidad varchar(60) DEFAULT '',
    telefono varchar(60) DEFAULT '',
    codlocal varchar(60) DEFAULT '',
    libreta varchar(60) DEFAULT '',
    lote varchar(60) DEFAULT '',
    obs1 varchar(60) DEFAULT '',
    obs2 varchar(60) DEFAULT '',
    operador varchar(60) DEFAULT '',
    rechazo varchar(60) DEFAULT '',
    tipoingreso varchar(60) DEFAULT '',
    vendedor varchar(60) DEFAULT '',
    moneda varchar(5) DEFAULT '',
    formapago varchar(10),
    enlace varchar(10),
    tipomdlin varchar(10),
    masdatos text,
    masdatos2 text,
    datoaux1 varchar(60) DEFAULT '',
    datoaux2 varchar(60) DEFAULT '',
    datoaux3 varchar(60) DEFAULT '',
    datoaux4 varchar(60) DEFAULT '',
    datoaux5 varchar(60) DEFAULT '',
    datoaux6 varchar(60) DEFAULT '',
    datoaux7 varchar(60) DEFAULT '',
    datoaux8 varchar(60) DEFAULT '',
    datoaux9 varchar(60) DEFAULT '',
    datoaux10 varchar(60) DEFAULT '',
    fdatoaux1 date,
    fdatoaux2 date,
    fdatoaux3 date,
    fdatoaux4 date,
    fdatoaux5 date,
    fdatoaux6 date,
    fdatoaux7 date,
    fdatoaux8 date,
    fdatoaux9 date,
    fdatoaux10 date,
    fechagrab date,
    fechaasto date,
    fultfact date,
    venc1 date,
    venc2 date,
    iva1 double precision,
    iva2 double precision,
    iva3 double precision,
    bromatolog1 double precision,
    bromatolog2 double precision,
    bromatolog3 double precision,
    bromatolog4 double precision,
    bromatolog5 double precision,
    bromatolog6 double precision,
    bromatolog7 double precision,
    bromatolog8 double precision,
    bromatolog9 double precision,
    bromatolog10 double precision,
    impuesto31 double precision,
    impuesto32 double precision,
    impuesto33 double precision,
    impuesto41 double precision,
    impuesto42 double precision,
    impuesto43 double precision,
    dtoglobal double precision,
    dtocomp1 double precision,
    dtocomp2 double precision,
    dtocomp3 double precision,
    comision double precision,
    pricuota double precision,
    tipocambio double precision,
    redondeo double precision,
    terminal varchar(10) DEFAULT '',
    operadormodi varchar(6),
    fechamodi date,
    horamodi integer,
    operadorreimp varchar(6),
    fechareimp date,
    horareimp integer,
    operadoranula varchar(6),
    fechaanula date,
    horaanula integer,
    operadordesanula varchar(6),
    fechadesanula date,
    horadesanula integer,
    operadorelimina varchar(6),
    fechaelimina date,
    horaelimina integer
);

CREATE TABLE facturas_linea (
    fecha date,
    tipodoc varchar(4),
    numero integer,
    posicion integer,
    codlinea integer,
    articulo varchar(60) DEFAULT '',
    des varchar(60) DEFAULT '',
    familia varchar(60) DEFAULT '',
    unidad varchar(60) DEFAULT '',
    rubro varchar(60) DEFAULT '',
    servicio varchar(60) DEFAULT '',
    partida varchar(60) DEFAULT '',
    refepartida varchar(60) DEFAULT '',
    monefacimpor varchar(60) DEFAULT '',
    monefob varchar(60) DEFAULT '',
    aplicadtog char(1),
    extension varchar(60),
    extension2 varchar(60),
    extension3 varchar(60),
    extension4 varchar(60),
    masdatos text,
    tdatos text,
    iva integer,
    bromatolog integer,
    decimales integer,
    numerorbro integer,
    vidautilcont integer,
    vidautilfiscal integer,
    cantidad double precision,
    cantidadini double precision,
    precio double precision,
    dtolinea double precision,
    dtolincomp1 double precision,
    dtolincomp2 double precision,
    dtolincomp3 double precision,
    comilin double precision,
    conver double precision,
    preciocomp double precision,
    impuesto3 double precision,
    saldoenlacont double precision,
    saldofob double precision,
    saldomn double precision,
    saldotr double precision,
    tcambioenlacont double precision,
    enlacontsaldo double precision,
    enlaconttipoc double precision,
    saldoimpor double precision,
    saldomnimpor double precision,
    saldotrimpor double precision,
    valororigme double precision,
    valororigmn double precision,
    vencimiento date,
    fechaentrega date,
    fechaincorp date,
    comamorcont date,
    comamorfiscal date,
    comreval date,
    comrevalcont date,
    comrevalfisc date,
    vtoenlacont date,
    enlacontvto date,
    enlafactfecha date
);

CREATE TABLE lineas_facturas (LIKE facturas_linea INCLUDING DEFAULTS);

CREATE TABLE masdatoslineas (
    fecha       date,
    tipodoc     varchar(4),
    numero      integer,
    posicion    integer,
    codlinea    integer,
    tipomdlin   varchar(10),
    datos       text
);

CREATE TABLE paramdoc (
    tipodoc varchar(10) PRIMARY KEY,
    descpd varchar(60),
    ivaincl smallint,
    impadicincl smallint,
    relivaimpadic smallint,
    redondeo smallint,
    multlineas char(1),
    finfac1 varchar(60),
    finfac2 varchar(60),
    finfac3 varchar(60),
    finfac4 varchar(60),
    finfac5 varchar(60),
    finfac6 varchar(60),
    finfac7 varchar(60),
    finfac8 varchar(60),
    datosaux1 varchar(40) DEFAULT '',
    datosaux2 varchar(40) DEFAULT '',
    datosaux3 varchar(40) DEFAULT '',
    datosaux4 varchar(40) DEFAULT '',
    datosaux5 varchar(40) DEFAULT '',
    datosaux6 varchar(40) DEFAULT '',
    datosaux7 varchar(40) DEFAULT '',
    datosaux8 varchar(40) DEFAULT '',
    datosaux9 varchar(40) DEFAULT '',
    datosaux10 varchar(40) DEFAULT '',
    litdataux1 varchar(40),
    litdataux2 varchar(40),
    litdataux3 varchar(40),
    litdataux4 varchar(40),
    litdataux5 varchar(40),
    litdataux6 varchar(40),
    litdataux7 varchar(40),
    litdataux8 varchar(40),
    litdataux9 varchar(40),
    litdataux10 varchar(40)
);

CREATE TABLE paramfac (
    moneda1 varchar(5),
    redto1 double precision,
    moneda2 varchar(5),
    redto2 double precision,
    moneda3 varchar(5),
    redto3 double precision,
    moneda4 varchar(5),
    redto4 double precision,
    moneda5 varchar(5),
    redto5 double precision,
    moneda6 varchar(5),
    redto6 double precision,
    moneda7 varchar(5),
    redto7 double precision,
    moneda8 varchar(5),
    redto8 double precision,
    moneda9 varchar(5),
    redto9 double precision,
    moneda10 varchar(5),
    redto10 double precision,
    moneda11 varchar(5),
    redto11 double precision,
    moneda12 varchar(5),
    redto12 double precision,
    moneda13 varchar(5),
    redto13 double precision,
    moneda14 varchar(5),
    redto14 double precision,
    moneda15 varchar(5),
    redto15 double precision,
    litimpadic varchar(30)
);

CREATE TABLE param_sistema (
    version     varchar(10),
    cliente     varchar(60),
    monesis     varchar(3)
);

CREATE TABLE mediosdepago (
    fecha date,
    tipodoc varchar(4),
    numero integer,
    tipomov integer,
    codigo varchar(20),
    formapago varchar(20),
    banco varchar(20),
    nrocheque varchar(20),
    moneda varchar(5),
    impmoneorig double precision,
    importepesos double precision,
    cantcuotas integer,
    primeracuota date,
    vencimiento date,
    vencimiento2 date
);

CREATE TABLE medios_pago_sistema (
    tipo        integer,
    texto       varchar(60)
);

CREATE TABLE facturas_enlaces (
    fecha         date,
    tipodoc       varchar(4),
    numero        integer,
    fechaenlace   date,
    tipodocenlace varchar(4),
    numeroenlace  integer,
    fila          integer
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
    largosubgrupo smallint,
    fulcpstk      date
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

CREATE TABLE analisis_estad (
    analisis    varchar(10) PRIMARY KEY,
    nombre      varchar(60),
    cantidad    char(1),
    impmn       char(1),
    imptr       char(1),
    base        varchar(255)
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

-- Last update and first day of a fiscal year (param_sistema, paramfac: above).
CREATE TABLE param_control (
    ultimaact   date,
    iniejer     date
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

-- MonitorDotNet.cs and its pieces MonitorDotNet.*.cs: the monitors (their columns, titles,
-- document types and the ranges that select their documents), the documents' authorizations, and
-- the header and link columns the monitors show and filter on. A range's defaults leave it open.
CREATE TABLE param_monitor (
    codmoni varchar(10),
    descmoni varchar(60) DEFAULT '',
    fechadia char(1) DEFAULT 'N',
    fechadesde integer DEFAULT 0, fechahasta integer DEFAULT 0,
    clidesde varchar(60) DEFAULT '', clihasta varchar(60) DEFAULT '',
    venddesde varchar(60) DEFAULT '', vendhasta varchar(60) DEFAULT '',
    libretadesde varchar(60) DEFAULT '', libretahasta varchar(60) DEFAULT '',
    localdesde varchar(60) DEFAULT '', localhasta varchar(60) DEFAULT '',
    monedesde varchar(5) DEFAULT '', monehasta varchar(5) DEFAULT '',
    ctaclidesde varchar(20) DEFAULT '', ctaclihasta varchar(20) DEFAULT '',
    ctavenddesde varchar(20) DEFAULT '', ctavendhasta varchar(20) DEFAULT '',
    fpagdesde varchar(10) DEFAULT '', fpaghasta varchar(10) DEFAULT '',
    operadesde varchar(60) DEFAULT '', operahasta varchar(60) DEFAULT '',
    servidesde varchar(60) DEFAULT '', servihasta varchar(60) DEFAULT '',
    unidaddesde varchar(60) DEFAULT '', unidadhasta varchar(60) DEFAULT '',
    artidesde varchar(60) DEFAULT '', artihasta varchar(60) DEFAULT '',
    fliadesde varchar(60) DEFAULT '', fliahasta varchar(60) DEFAULT '',
    partidadesde varchar(60) DEFAULT '', partidahasta varchar(60) DEFAULT '',
    rubrodesde varchar(60) DEFAULT '', rubrohasta varchar(60) DEFAULT '',
    tenladesde varchar(4) DEFAULT '', tenlahasta varchar(4) DEFAULT '',
    vto1desde integer DEFAULT 0, vto1hasta integer DEFAULT 0,
    vto2desde integer DEFAULT 0, vto2hasta integer DEFAULT 0,
    fgrabdesde integer DEFAULT 0, fgrabhasta integer DEFAULT 0,
    vtopartdesde integer DEFAULT 0, vtoparthasta integer DEFAULT 0,
    fenladesde integer DEFAULT 0, fenlahasta integer DEFAULT 0,
    fechaentregadesde integer DEFAULT 0, fechaentregahasta integer DEFAULT 0,
    horadesde integer DEFAULT 0, horahasta integer DEFAULT 2359,
    nrodocdesde integer DEFAULT 0, nrodochasta integer DEFAULT 999999999,
    dtoglobaldesde double precision DEFAULT -99.99, dtoglobalhasta double precision DEFAULT 99.99,
    dtolindesde double precision DEFAULT 0, dtolinhasta double precision DEFAULT 99.99,
    comilindesde double precision DEFAULT -99.99, comilinhasta double precision DEFAULT 0,
    preciodesde double precision DEFAULT -9999999, preciohasta double precision DEFAULT 9999999,
    cantidaddesde double precision DEFAULT -9999999, cantidadhasta double precision DEFAULT 9999999,
    cantidadinidesde double precision DEFAULT -9999999, cantidadinihasta double precision DEFAULT 9999999,
    enladesde double precision DEFAULT 0, enlahasta double precision DEFAULT 0,
    nrodocendesde double precision DEFAULT 0, nrodocenhasta double precision DEFAULT 0,
    filtroestado integer DEFAULT 0,
    estad varchar(10) DEFAULT '',
    rangosdatoaux varchar(240) DEFAULT '',
    rangosfdatoaux varchar(160) DEFAULT '',
    rangosextension varchar(240) DEFAULT '',
    rangooperador varchar(144) DEFAULT '',
    ordenc1 integer DEFAULT 0, ordenc2 integer DEFAULT 0, ordenc3 integer DEFAULT 0,
    ascdes1 char(1) DEFAULT 'A',
    rutinac varchar(60) DEFAULT ''
);

CREATE TABLE param_monitor_docsele (
    codmoni varchar(10),
    tipodoc varchar(4)
);

CREATE TABLE param_monitor_items (
    codmoni  varchar(10),
    item     integer,
    posicion integer
);

CREATE TABLE param_monitor_titulos (
    codmoni  varchar(10),
    posicion integer,
    titulo   varchar(60)
);

CREATE TABLE facturas_autoriza (
    fecha       date,
    tipodoc     varchar(4),
    numero      integer,
    descripcion varchar(60),
    usuario     varchar(60) DEFAULT ''
);


-- StockFisico.cs, StockValorado.cs (and parstk.fulcpstk, the date of the last stock cost
-- calculation): states, lots, the monthly closed stock (each month's movement, mes = the month's
-- first day) and the day movements, per state, balance type (0 = the state's own stock), article,
-- deposit and lot, in units and valued in MN, ME and TR.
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

-- ListaDePrecio.cs: the suppliers' prices of the articles, per currency, with the unit and the
-- date they apply from.
CREATE TABLE articulos_proveedor (
    proveedor   varchar(20),
    articulo    varchar(20),
    moneda      varchar(3),
    unidad      varchar(10),
    precio      numeric(18,4),
    fecha       date
);

-- SaldosContables.cs, Documentos.cs: the chapters (an account's first character) and the sign of
-- their balances; the balance pointers of an account and code (codigo '' and vista '': the whole
-- account) and of a statistics analysis's order and parameters; each pointer's monthly totals
-- (tipo 1 accounts, 2 statistics; mes = the month's first day; ME is the quantity for statistics);
-- the journal lines (documento: the document the line is imputed to, 0 for none; dbcr D or C);
-- the parameter types of an analysis's orders and the base whose sign an analysis takes.
CREATE TABLE capitulos (
    capitulo    varchar(1),
    signo       smallint
);

CREATE TABLE punteros_cnt (
    puntero     integer,
    rubro       varchar(20),
    codigo      varchar(20) DEFAULT '',
    vista       varchar(10) DEFAULT ''
);

CREATE TABLE punteros_estad (
    puntero     integer,
    analisis    varchar(10),
    orden       varchar(10),
    parametro1  varchar(20) DEFAULT '',
    parametro2  varchar(20) DEFAULT '',
    parametro3  varchar(20) DEFAULT '',
    parametro4  varchar(20) DEFAULT ''
);

CREATE TABLE sldcnt (
    tipo        smallint DEFAULT 1,
    puntero     integer,
    mes         date,
    debitosmn   numeric(14,2) DEFAULT 0,
    debitosme   numeric(14,2) DEFAULT 0,
    debitostr   numeric(14,2) DEFAULT 0,
    creditosmn  numeric(14,2) DEFAULT 0,
    creditosme  numeric(14,2) DEFAULT 0,
    creditostr  numeric(14,2) DEFAULT 0,
    fultmov     date
);

CREATE TABLE movcnt (
    fecha       date,
    lote        varchar(10) DEFAULT '',
    asiento     integer,
    linea       smallint,
    rubro       varchar(20),
    codigo      varchar(20) DEFAULT '',
    documento   bigint DEFAULT 0,
    dbcr        char(1),
    impmn       numeric(14,2) DEFAULT 0,
    impme       numeric(14,2) DEFAULT 0,
    imptr       numeric(14,2) DEFAULT 0,
    fvalor      date,
    refe        varchar(60) DEFAULT '',
    facfecha    date,
    facnum      integer,
    factipodoc  varchar(4) DEFAULT ''
);

CREATE TABLE analisis_orden (
    analisis    varchar(10),
    orden       varchar(10),
    tipo1       varchar(2) DEFAULT '',
    tipo2       varchar(2) DEFAULT '',
    tipo3       varchar(2) DEFAULT '',
    tipo4       varchar(2) DEFAULT ''
);
