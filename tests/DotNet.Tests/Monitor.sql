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
