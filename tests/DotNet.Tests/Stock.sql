-- StockTests' rows. The user ana may not see the state BLOQ nor the article A2. The cost cutoff is 2024-03-12.
INSERT INTO usuarios (usuario, clave) VALUES ('ana', 'x');
INSERT INTO usuario_denegados (usuario, objeto, accion, dato) VALUES ('ana', 'ESTASTK', 'Consulta', 'BLOQ'), ('ana', 'ARTICULO', 'Consulta', 'A2');
INSERT INTO articulos_unids (articulo, numero, unidad, factor, decimales) VALUES ('A1', 1, 'UN', 1, 0), ('A1', 2, 'CJ', 10, 0);
INSERT INTO parstk (fulcpstk) VALUES ('2024-03-12');
INSERT INTO parstk_est (estado, abiertodep, abiertodepval) VALUES ('DISP', 'S', 'N');
INSERT INTO partidas (articulo, partida, descripcion, vencimiento) VALUES ('A1', 'P1', 'Lote uno', '2024-12-31'), ('A1', 'P2', 'Lote dos', '2025-06-30');
INSERT INTO stock_mes (estado, tiposaldo, articulo, deposito, partida, mes, cantidad, importemn) VALUES
 ('DISP', 0, 'A1', 'D1', 'P1', '2024-01-01', 100, 1000),
 ('DISP', 0, 'A1', 'D1', 'P1', '2024-02-01', 20, 200),
 ('DISP', 0, 'A1', 'D1', 'P1', '2024-03-01', -14, -140),
 ('DISP', 0, 'A1', 'D1', 'P2', '2024-03-01', 8, 80),
 ('DISP', 0, 'A1', 'D2', '', '2024-02-01', 50, 500),
 ('DISP', 0, 'A1', 'D2', '', '2024-03-01', 5, 50),
 ('DISP', 0, 'A2', 'D1', '', '2024-01-01', 30, 300),
 ('RES', 0, 'A1', 'D1', 'P1', '2024-02-01', 7, 70),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-01-01', 40, 400),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-02-01', 6, 60),
 ('BLOQ', 0, 'A1', 'D1', 'P1', '2024-01-01', 9, 90);
INSERT INTO stock_mov (estado, tiposaldo, articulo, deposito, partida, fecha, cantidad, importemn) VALUES
 ('DISP', 0, 'A1', 'D1', 'P1', '2024-03-05', -10, -100),
 ('DISP', 0, 'A1', 'D1', 'P1', '2024-03-20', -4, -40),
 ('DISP', 0, 'A1', 'D1', 'P2', '2024-03-02', 8, 80),
 ('DISP', 0, 'A1', 'D2', '', '2024-03-10', 5, 50),
 ('DISP', 0, 'A2', 'D1', '', '2024-01-25', 30, 300),
 ('RES', 0, 'A1', 'D1', 'P1', '2024-03-03', 3, 30),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-01-10', 30, 300),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-01-20', 10, 100),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-02-07', 6, 60),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-03-12', 2, 20),
 ('DISP', 1, 'A1', 'D1', 'P1', '2024-03-18', 1, 10),
 ('BLOQ', 0, 'A1', 'D1', 'P1', '2024-03-01', 1, 10);
