-- ListaDePrecioTests' rows. The user ana may not see the article A9 nor the list L9. System currency UYU.
INSERT INTO usuarios (usuario, clave) VALUES ('ana', 'x');
INSERT INTO usuario_denegados (usuario, objeto, accion, dato) VALUES ('ana', 'ARTICULO', 'Consulta', 'A9'), ('ana', 'LISPRE', 'Consulta', 'L9');
INSERT INTO param_sistema (cliente, monesis) VALUES ('Empresa', 'UYU');
INSERT INTO tipo_cambio (moneda, fecha, tipocambio) VALUES ('USD', '2024-01-01', 38), ('USD', '2024-06-01', 40), ('EUR', '2024-06-01', 44);
INSERT INTO lista_precios (lista, nombre, articulo, moneda, unidad, precio, fecha, precioant, fechaant) VALUES
 ('L1', 'Mayorista', 'A1', 'USD', 'UN', 10, '2024-03-10', 8, '2024-02-01'),
 ('L1', 'Mayorista', 'A2', 'UYU', 'CJ', 400, '2024-03-01', NULL, NULL),
 ('L1', 'Mayorista', 'A9', 'UYU', 'UN', 1, '2024-03-01', NULL, NULL),
 ('L9', 'Reservada', 'A1', 'UYU', 'UN', 1, '2024-03-01', NULL, NULL);
INSERT INTO articulos_proveedor (proveedor, articulo, moneda, unidad, precio, fecha) VALUES ('P1', 'A1', 'USD', 'CJ', 7.5, '2024-04-01');
INSERT INTO articulos_unids (articulo, numero, unidad, factor, decimales) VALUES ('A1', 1, 'UN', 1, 0), ('A1', 2, 'CJ', 12, 0);
