-- The system database's tables that the sign-in and permission stand-in (stubs/ComponenteValidacion.cs)
-- answers from.
CREATE TABLE usuarios (
    usuario  varchar(30) PRIMARY KEY,
    clave    varchar(60)
);

-- The companies each user may use.
CREATE TABLE usuario_empresas (
    usuario  varchar(30),
    empresa  varchar(60)
);

-- What a user may not see or do: an object (a controller, PLACUE, an entity), an action, and the
-- one record denied, or '' for all of them.
CREATE TABLE usuario_denegados (
    usuario  varchar(30),
    objeto   varchar(60),
    accion   varchar(60),
    dato     varchar(60) DEFAULT ''
);
