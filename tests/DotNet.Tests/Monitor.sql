-- MonitorTests' May documents, one line each: clients C1 (Beto) and C2 (Ana), sellers V1 and V2,
-- currencies $ and U$S, payment terms CO and CR; NC 12 has two links. Monitors N0 to N6.
INSERT INTO codigos (codigo, nombre) VALUES ('C1', 'Beto'), ('C2', 'Ana');
INSERT INTO facturas_cabezal (fecha, tipodoc, numero, cliente, vendedor, moneda, formapago, cumplido, datoaux1, fechagrab, anulada, tipocambio, iva1, dtoglobal, redondeo, lineas, impunuevo) VALUES
 ('2024-04-30', 'FC', 9, 'C2', 'V2', 'U$S', 'CR', 'X', 'X1', '2024-04-29', 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-05-10', 'FC', 10, 'C1', 'V1', '$', 'CO', '', 'X1', '2024-05-09', 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-05-15', 'FC', 11, 'C1', 'V2', 'U$S', 'CR', 'P', '', '2024-05-14', 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-05-20', 'NC', 12, 'C2', 'V1', '$', 'CO', 'X', '', '2024-05-19', 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-06-01', 'FC', 13, 'C2', 'V1', '$', 'CR', '', 'X2', '2024-05-31', 'N', 1, 22, 0, 0, 1, 'N');
INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, familia, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) VALUES
 ('2024-04-30', 'FC', 9, 1, 11, 'ART1', 'F2', 10, 1, 1, 0, 'N', 1, 0),
 ('2024-05-10', 'FC', 10, 1, 11, 'ART1', 'F1', 20, 1, 1, 0, 'N', 1, 0),
 ('2024-05-15', 'FC', 11, 1, 11, 'ART1', 'F2', 30, 1, 1, 0, 'N', 1, 0),
 ('2024-05-20', 'NC', 12, 1, 11, 'ART1', 'F1', 40, 1, 1, 0, 'N', 1, 0),
 ('2024-06-01', 'FC', 13, 1, 11, 'ART1', 'F2', 50, 1, 1, 0, 'N', 1, 0);
INSERT INTO facturas_enlaces (fecha, tipodoc, numero, fechaenlace, tipodocenlace, numeroenlace, fila) VALUES
 ('2024-05-20', 'NC', 12, '2024-04-30', 'FC', 9, 1), ('2024-05-20', 'NC', 12, '2024-05-15', 'FC', 11, 2);
-- N0 shows May's documents with their state; N1 those of family F1; N2 May's FC with their write
-- date, N3 also with their total; N4 May's FC by seller and client name, showing neither; N5 May's
-- documents with their total; N6 those with a line discount of 5 to 10; N7 May's FC by write date
-- descending, without showing it.
INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, fliadesde, fliahasta, dtolindesde, dtolinhasta, ordenc1, ordenc2) VALUES
 ('N0', 'Mayo', 20240430, 20240601, '', '', 0, 99.99, 0, 0),
 ('N1', 'Familia F1', 0, 0, 'F1', 'F1', 0, 99.99, 0, 0),
 ('N2', 'Grabadas', 20240430, 20240601, '', '', 0, 99.99, 0, 0),
 ('N3', 'Grabadas y totales', 20240430, 20240601, '', '', 0, 99.99, 0, 0),
 ('N4', 'Por vendedor y cliente', 20240430, 20240601, '', '', 0, 99.99, 17, 11),
 ('N5', 'Totales de mayo', 20240430, 20240601, '', '', 0, 99.99, 0, 0),
 ('N6', 'Descuento de linea', 0, 0, '', '', 5, 10, 0, 0);
INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, fliadesde, fliahasta, dtolindesde, dtolinhasta, ordenc1, ascdes1) VALUES
 ('N7', 'Por grabada', 20240430, 20240601, '', '', 0, 99.99, 76, 'D');
INSERT INTO param_monitor_docsele (codmoni, tipodoc) VALUES ('N2', 'FC'), ('N3', 'FC'), ('N4', 'FC'), ('N7', 'FC');
INSERT INTO param_monitor_items (codmoni, item, posicion) VALUES ('N0', 1, 1), ('N0', 2, 2), ('N0', 3, 3), ('N0', 4, 5),
 ('N1', 1, 1), ('N1', 2, 2), ('N1', 3, 3), ('N2', 1, 1), ('N2', 2, 2), ('N2', 3, 3), ('N2', 4, 76),
 ('N3', 1, 1), ('N3', 2, 2), ('N3', 3, 3), ('N3', 4, 44), ('N3', 5, 76), ('N4', 1, 1), ('N4', 2, 2), ('N4', 3, 3),
 ('N5', 1, 1), ('N5', 2, 2), ('N5', 3, 3), ('N5', 4, 44), ('N6', 1, 1), ('N6', 2, 2), ('N6', 3, 3),
 ('N7', 1, 1), ('N7', 2, 2), ('N7', 3, 3);
-- July: FC 14 with no payment terms nor write date; NC 15 of client 1 in currency 1 at store L1,
-- each named.
INSERT INTO monedas (moneda, nombre) VALUES ('1', 'Pesos');
INSERT INTO codigos (codigo, nombre) VALUES ('1', 'Carlos'), ('L1', 'Centro');
INSERT INTO facturas_cabezal (fecha, tipodoc, numero, cliente, vendedor, moneda, codlocal, formapago, cumplido, fechagrab, anulada, tipocambio, iva1, dtoglobal, redondeo, lineas, impunuevo) VALUES
 ('2024-07-01', 'FC', 14, 'C1', 'V1', '$', '', NULL, '', NULL, 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-07-02', 'NC', 15, '1', 'V1', '1', 'L1', 'CO', '', '2024-07-02', 'N', 1, 22, 0, 0, 1, 'N');
INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, familia, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) VALUES
 ('2024-07-01', 'FC', 14, 1, 11, 'ART1', 'F2', 60, 1, 1, 0, 'N', 1, 0),
 ('2024-07-02', 'NC', 15, 1, 11, 'ART1', 'F2', 5, 1, 1, 0, 'N', 1, 0);
-- N8 shows July's NC with the currency's, the client's and the store's names; N9 the FC from
-- April 30 to July with their payment terms, total and store name, by write date descending
-- without showing it; N10 May's FC with a routine column and no routine, by seller without
-- showing it; N11 May's documents linked to an FC, with their total.
INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, ordenc1, ascdes1, tenladesde, tenlahasta) VALUES
 ('N8', 'Nombres de julio', 20240701, 20240731, 0, 'A', '', ''),
 ('N9', 'Por grabada hasta julio', 20240430, 20240731, 76, 'D', '', ''),
 ('N10', 'Rutina sin rutina', 20240430, 20240601, 17, 'A', '', ''),
 ('N11', 'Enlazadas a FC', 20240430, 20240601, 0, 'A', 'FC', 'FC');
INSERT INTO param_monitor_docsele (codmoni, tipodoc) VALUES ('N8', 'NC'), ('N9', 'FC'), ('N10', 'FC');
INSERT INTO param_monitor_items (codmoni, item, posicion) VALUES ('N8', 1, 1), ('N8', 2, 2), ('N8', 3, 3), ('N8', 4, 47), ('N8', 5, 11), ('N8', 6, 45),
 ('N9', 1, 1), ('N9', 2, 2), ('N9', 3, 3), ('N9', 4, 19), ('N9', 5, 44), ('N9', 6, 45), ('N10', 1, 1), ('N10', 2, 2), ('N10', 3, 3), ('N10', 4, 53),
 ('N11', 1, 1), ('N11', 2, 2), ('N11', 3, 3), ('N11', 4, 44);
-- Year end: NC 16 with no write date, NC 17 and NC 18 written on their own dates; N12 shows them
-- by write date without showing it.
INSERT INTO facturas_cabezal (fecha, tipodoc, numero, cliente, vendedor, moneda, formapago, cumplido, fechagrab, anulada, tipocambio, iva1, dtoglobal, redondeo, lineas, impunuevo) VALUES
 ('2024-12-01', 'NC', 16, 'C1', 'V1', '$', 'CO', '', NULL, 'N', 1, 22, 0, 0, 1, 'N'),
 ('2024-12-20', 'NC', 17, 'C1', 'V1', '$', 'CO', '', '2024-12-20', 'N', 1, 22, 0, 0, 1, 'N'),
 ('2025-01-03', 'NC', 18, 'C1', 'V1', '$', 'CO', '', '2025-01-03', 'N', 1, 22, 0, 0, 1, 'N');
INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, familia, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) VALUES
 ('2024-12-01', 'NC', 16, 1, 11, 'ART1', 'F2', 5, 1, 1, 0, 'N', 1, 0),
 ('2024-12-20', 'NC', 17, 1, 11, 'ART1', 'F2', 5, 1, 1, 0, 'N', 1, 0),
 ('2025-01-03', 'NC', 18, 1, 11, 'ART1', 'F2', 5, 1, 1, 0, 'N', 1, 0);
INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, ordenc1, ascdes1) VALUES ('N12', 'Por grabada a fin de anio', 20241201, 20250131, 76, 'A');
INSERT INTO param_monitor_docsele (codmoni, tipodoc) VALUES ('N12', 'NC');
INSERT INTO param_monitor_items (codmoni, item, posicion) VALUES ('N12', 1, 1), ('N12', 2, 2), ('N12', 3, 3);
-- N13 shows May's documents by number, then by write date without showing it.
INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, ordenc1, ordenc2) VALUES ('N13', 'Por numero y grabada', 20240430, 20240601, 3, 76);
INSERT INTO param_monitor_items (codmoni, item, posicion) VALUES ('N13', 1, 1), ('N13', 2, 2), ('N13', 3, 3);
