-- Rows for DatosEntidadesTests: ana may see everything, luis not the code C002.
INSERT INTO usuarios (usuario, clave) VALUES ('ana', 'x'), ('luis', 'x');
INSERT INTO usuario_denegados (usuario, objeto, accion, dato) VALUES ('luis', 'CODIGO', 'Consulta', 'C002');
INSERT INTO plan_de_cuentas VALUES ('1101', 'Caja', 'UYU', 'N', 'CLI', 'S'), ('1102', 'Bancos', 'USD', 'S', '', 'N');
INSERT INTO plan_de_cuentas_vistas VALUES ('V1', 'Vista gerencial', '1101', 'Caja gerencial');
INSERT INTO bases VALUES ('ACT', 'Activo', '1101+1102', 'B');
INSERT INTO cuentas_auxiliares VALUES ('CLI', 'Clientes', 'CL');
INSERT INTO codigos (codigo, nombre, cedula, fechanac, razonsoc, ruc, mcredito, dto1, dto2, dto3, truc, texto) VALUES
    ('C001', 'Juan Perez', '12345678', '1980-05-17', 'Perez SA', '210000000012', 5000, 10, 5, 10, 1, 'Cliente preferencial'),
    ('C002', 'Ana Gomez', '23456789', NULL, 'Gomez SRL', NULL, 0, 0, 0, 0, NULL, NULL),
    ('C003', 'Luis Diaz', '34567890', NULL, 'Diaz y Cia', NULL, 800, 0, 0, 0, NULL, NULL);
INSERT INTO codigos_cfg VALUES (1, 'Zona'), (2, ''), (3, 'Rubro');
INSERT INTO param_adic_codigos VALUES (1, 'Cobrador');
INSERT INTO codigos_atributos VALUES ('C001', 3, 'COMERCIO'), ('C001', 1, 'NORTE');
INSERT INTO codigos_adicionales VALUES ('C001', 1, 'V01');
INSERT INTO codigos_por_cuenta VALUES ('CLI', 'C001'), ('CLI', 'C002');
INSERT INTO grupos_economicos VALUES ('G1', 'C001'), ('G1', 'C003');
INSERT INTO articulos (articulo, nombre, activo, familia, lista, fechavto, ctrlstock, tipovar, texto) VALUES
    ('A1', 'Tornillo', 'S', '0102003', 'L1', '2030-12-31', 'E', 'TV1', 'Acero inoxidable'),
    ('A2', 'Tuerca', 'S', '0102004', 'L1', NULL, 'A', 'TV1', NULL),
    ('A3', 'Arandela', 'N', '0201001', 'L1', NULL, 'N', 'TV2', NULL);
INSERT INTO articulos_unids VALUES ('A1', 1, 'UN', 1, 0), ('A1', 2, 'CJ', 100, 2);
INSERT INTO parstk_atributos VALUES (1, 'Material');
INSERT INTO parstk_adic VALUES (1, 'Proveedor');
INSERT INTO articulos_atributos VALUES ('A1', 1, 'ACERO');
INSERT INTO articulos_adicionales VALUES ('A1', 1, 'PROV1');
INSERT INTO articulos_alternativos VALUES ('A1', 'A2');
INSERT INTO tipos_variedad VALUES ('TV1', 'Talle'), ('TV2', 'Color');
INSERT INTO parstk VALUES (2, 2, 3);
INSERT INTO familias VALUES ('01', 'Ferreteria', 'UN'), ('02', 'Bazar', 'CJ');
INSERT INTO lista_precios VALUES ('L1', 'Mayorista', 'A1', 'UYU', 'UN', 12.5, '2024-03-01', 11, '2024-01-01'),
    ('L1', 'Mayorista', 'A2', 'UYU', 'UN', 3, '2024-03-01', NULL, NULL);
INSERT INTO paramdoc (tipodoc, descpd) VALUES ('FAC', 'Factura contado');
INSERT INTO analisis_estad VALUES ('VTA', 'Ventas', 'S', 'S', 'N');
INSERT INTO monedas VALUES ('USD', 'Dolar', 0.01, '2225'), ('UYU', 'Peso', 1, '0');
INSERT INTO tipo_cambio VALUES ('USD', '2024-03-01', 39.5), ('USD', '2024-03-05', 40.1);
INSERT INTO param_sistema (cliente, monesis) VALUES ('Ferreteria Central SA', 'UYU');
INSERT INTO param_control VALUES ('2024-06-30', '2023-07-01');
INSERT INTO paramfac (litimpadic) VALUES ('IMESI');
INSERT INTO vencimientos VALUES ('1101', 'C001', 'FAC', 'CONTMN', '2024-03-10'), ('1101', 'C001', 'FAC', 'CONTMN', '2024-04-10'),
    ('1101', 'C001', 'REC', 'CONTMN', '2024-03-20'), ('1101', 'C001', 'FAC', 'CONTME', '2024-03-15'),
    ('1102', 'C001', 'FAC', 'CONTMN', '2024-03-12'), ('1101', 'C001', 'FAC', 'CONTMN', '2024-05-10');
INSERT INTO contactos VALUES ('E1', 'K1', 'Marta', 'VEN', '099111', 'marta@e1.uy'), ('E1', 'K2', 'Pedro', 'COB', '099222', 'pedro@e1.uy'),
    ('E2', 'K3', 'Rosa', 'VEN', '099333', 'rosa@e2.uy');
INSERT INTO formas_pago VALUES ('CON', 'Contado'), ('30D', '30 dias');
INSERT INTO horarios VALUES ('H1', 'Comercial', '09:00', '18:00'), ('H2', 'Sabado', '09:00', '13:00');
INSERT INTO escaldt VALUES ('E1', 1000, 5000, 5), ('E1', 0, 1000, 0), ('E2', 0, 100, 1);
INSERT INTO datos_usuarios VALUES ('ana', 'Ana Lopez', '099000', 'ana@empresa.uy');
