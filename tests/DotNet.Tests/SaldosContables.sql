-- Rows for SaldosContablesTests and DocumentosTests: ana may see everything, luis not the account
-- 1102, the analysis VTA nor the code C002 in 1201. Accounts (chapter 1 sign -1, 2 and 4 sign 1),
-- bases, codes and groups; the journal lines of January and February 2024 and the monthly totals
-- of each pointer that they give (pointer 3 is the whole account 1201, 4 and 5 its codes); two
-- statistics analyses.
INSERT INTO usuarios VALUES ('ana', 'x'), ('luis', 'x');
INSERT INTO usuario_denegados VALUES ('luis', 'PLACUE', 'Consulta', '1102'), ('luis', 'ESTADISTICA', 'Consulta', 'VTA'),
    ('luis', 'RUBRO/CODIGO', 'Consulta', '1201C002');
INSERT INTO param_sistema VALUES ('1', 'Empresa', 'UYU');
INSERT INTO capitulos VALUES ('1', -1), ('2', 1), ('4', 1);
INSERT INTO plan_de_cuentas VALUES ('11', 'Disponible', 'UYU', 'S', '', 'N'), ('1101', 'Caja', 'UYU', 'N', '', 'N'),
    ('1102', 'Banco', 'USD', 'N', '', 'N'), ('1201', 'Deudores', 'UYU', 'N', 'CLI', 'N'),
    ('2101', 'Proveedores', 'UYU', 'N', 'PRO', 'N'), ('4101', 'Ventas', 'UYU', 'N', '', 'N');
INSERT INTO bases (base, formula) VALUES ('DISP', '11'), ('NETO', '1201-2101'), ('CLIEN', '1201');
INSERT INTO codigos (codigo, nombre) VALUES ('C001', 'Juan Perez'), ('C002', 'Ana Gomez'), ('P001', 'Ferreteria');
INSERT INTO grupos_economicos VALUES ('G1', 'C001'), ('G1', 'C002'), ('G2', 'C001');
INSERT INTO tipo_cambio VALUES ('USD', '2024-02-01', 41);
INSERT INTO movcnt (fecha, lote, asiento, linea, rubro, codigo, documento, dbcr, impmn, impme, imptr, refe, facfecha, facnum, factipodoc) VALUES
    ('2024-01-10', 'A', 1, 1, '1101', '', 0, 'D', 1000, 1000, 0, 'Aporte', NULL, NULL, ''),
    ('2024-01-15', 'A', 2, 1, '1102', '', 0, 'D', 4000, 100, 100, 'Deposito', NULL, NULL, ''),
    ('2024-01-20', 'V', 3, 1, '1201', 'C001', 1001, 'D', 500, 500, 0, 'Factura', '2024-01-20', 1001, 'FAC'),
    ('2024-01-25', 'C', 4, 1, '2101', 'P001', 9001, 'C', 700, 700, 0, 'Compra', '2024-01-25', 9001, 'FCP'),
    ('2024-02-03', 'V', 5, 1, '1201', 'C002', 1002, 'D', 300, 300, 0, 'Factura', '2024-02-03', 1002, 'FAC'),
    ('2024-02-05', 'A', 6, 1, '1101', '', 0, 'C', 300, 300, 0, 'Gastos', NULL, NULL, ''),
    ('2024-02-10', 'A', 7, 1, '1102', '', 0, 'C', 1640, 40, 40, 'Retiro', NULL, NULL, ''),
    ('2024-02-10', 'A', 7, 2, '1101', '', 0, 'D', 1640, 1640, 0, 'Retiro', NULL, NULL, ''),
    ('2024-02-12', 'R', 8, 1, '1201', 'C001', 1001, 'C', 200, 200, 0, 'Recibo', '2024-02-12', 55, 'REC'),
    ('2024-02-12', 'R', 8, 2, '1101', '', 0, 'D', 200, 200, 0, 'Recibo', '2024-02-12', 55, 'REC'),
    ('2024-02-15', 'P', 9, 1, '2101', 'P001', 9001, 'D', 700, 700, 0, 'Pago', '2024-02-15', 77, 'PAG'),
    ('2024-02-25', 'R', 10, 1, '1201', 'C001', 0, 'C', 50, 50, 0, 'A cuenta', '2024-02-25', 56, 'REC');
INSERT INTO punteros_cnt VALUES (1, '1101', '', ''), (2, '1102', '', ''), (3, '1201', '', ''), (4, '1201', 'C001', ''),
    (5, '1201', 'C002', ''), (6, '2101', '', ''), (7, '2101', 'P001', '');
INSERT INTO sldcnt (tipo, puntero, mes, debitosmn, debitosme, debitostr, creditosmn, creditosme, creditostr, fultmov) VALUES
    (1, 1, '2024-01-01', 1000, 1000, 0, 0, 0, 0, '2024-01-10'), (1, 1, '2024-02-01', 1840, 1840, 0, 300, 300, 0, '2024-02-12'),
    (1, 2, '2024-01-01', 4000, 100, 100, 0, 0, 0, '2024-01-15'), (1, 2, '2024-02-01', 0, 0, 0, 1640, 40, 40, '2024-02-10'),
    (1, 3, '2024-01-01', 500, 500, 0, 0, 0, 0, '2024-01-20'), (1, 3, '2024-02-01', 300, 300, 0, 250, 250, 0, '2024-02-25'),
    (1, 4, '2024-01-01', 500, 500, 0, 0, 0, 0, '2024-01-20'), (1, 4, '2024-02-01', 0, 0, 0, 250, 250, 0, '2024-02-25'),
    (1, 5, '2024-02-01', 300, 300, 0, 0, 0, 0, '2024-02-03'),
    (1, 6, '2024-01-01', 0, 0, 0, 700, 700, 0, '2024-01-25'), (1, 6, '2024-02-01', 700, 700, 0, 0, 0, 0, '2024-02-15'),
    (1, 7, '2024-01-01', 0, 0, 0, 700, 700, 0, '2024-01-25'), (1, 7, '2024-02-01', 700, 700, 0, 0, 0, 0, '2024-02-15'),
    (2, 10, '2024-01-01', 0, 0, 0, 1000, 10, 0, '2024-01-31'), (2, 10, '2024-02-01', 100, 1, 0, 500, 5, 0, '2024-02-29'),
    (2, 11, '2024-01-01', 0, 0, 0, 300, 30, 0, '2024-01-31'), (2, 12, '2024-01-01', 200, 2, 0, 0, 0, 0, '2024-01-31');
INSERT INTO analisis_estad (analisis, nombre, base) VALUES ('VTA', 'Ventas', '4101'), ('CMP', 'Gastos', '1101');
INSERT INTO analisis_orden (analisis, orden, tipo1) VALUES ('VTA', '1', 'AR'), ('CMP', '1', '');
INSERT INTO punteros_estad (puntero, analisis, orden, parametro1) VALUES (10, 'VTA', '1', 'A1'), (11, 'VTA', '1', 'A2'), (12, 'CMP', '1', '');
INSERT INTO articulos_unids VALUES ('A1', 1, 'UN', 1, 0), ('A1', 2, 'CAJ', 5, 0);
