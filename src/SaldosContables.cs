/*
 * Computes balances, movements and account statements for rubros and for signed formulas of rubros
 * and bases. GetBaseExpandida first reduces a formula to signed leaf rubros, reading the lists
 * gRubros, gBases and gCapitulos, which persist in fields between calls and are reloaded when the
 * company source or, for logged-in calls, the user changes. GetEvolucion_SaldosContImportes is the
 * hub: it walks those leaves, reads whole-month totals per pointer through the DAL, optionally
 * trims them to exact days, applies signs and rounds. GetSaldoFinal, GetSaldoInicial and
 * EvolucionSaldo split a signed code list, check permission per code and add or subtract each
 * result. The statistics and statement methods read pointers or rows directly and reuse the
 * expansion for signs and rubro lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using ConnectionUtils;
using System.Data.Odbc;
using DALDataObjectEspecificos;
using DBClases;
using Interfaces;
using PSIGContracts;
using System.Data.Common;
using Utils;
using UtilQuery;
using System.Data;

namespace DotNet
{
    /// <summary>
    /// Instances hold state: the three formula lists and the user and source they were loaded for
    /// persist between calls. Every public method that expands a base reads these fields and may
    /// replace them.
    /// </summary>
    public class SaldosContables : TablasDotNet
    {
        /// <summary>
        /// Data-access object built for the same database type as the instance; every query for
        /// pointers, month totals, rubro lists, groups and statement rows goes through it.
        /// </summary>
        DALSaldosContables dalSaldos;
        UtilQueries gUtilQuery;

        //Datos de la formula calculada
        List<RubroClass> gRubros;
        /// <summary>
        /// Loaded by GetBaseExpandida and also reloaded by ObtenerFormula when a base lookup fails;
        /// the other two lists are not refreshed on that retry.
        /// </summary>
        List<BaseClass> gBases;
        /// <summary>
        /// Unlike the other two lists, loaded with only the company and the local-call flag rather
        /// than the whole DatosLlamada.
        /// </summary>
        List<CapituloClass> gCapitulos;


        /// <summary>
        /// User and company source that the cached lists were last expanded for. They are written
        /// after each expansion and compared on the next one to decide whether to reload.
        /// </summary>
        private string gUsuario;
        private string gOrigen;

        /// <summary>
        /// Validation component for the database type, obtained through GetInstance; only
        /// PermisosRubroCodigo calls it.
        /// </summary>
        private ComponenteValidacion gComponenteValidacion;

        /// <summary>
        /// Creates the DAL and validation helpers for pTipoBD. The formula lists stay null until
        /// the first expansion, and that null forces the first load.
        /// </summary>
        public SaldosContables(TipoBD pTipoBD)
        {
            dalSaldos = new DALSaldosContables(pTipoBD);
            gUtilQuery = new UtilQueries();
            gComponenteValidacion = ComponenteValidacion.GetInstance(pTipoBD);
        }


        #region Operaciones recursivas de bases / rubros

        /// <summary>
        /// Evalua la fórmula de la base ingresada y retorna un array de rubros con signo.
        /// Ejemplo: Base_Rubro = A - B, arroja un array: rubros[0] = A, signo = 1
        ///                                               rubros[1] = B, signo = -1
        /// </summary>
        /// <param name="Base_Rubro">fórmula de la base</param>
        /// <param name="pConnectionClass">conexión a bases de datos</param>
        /// <param name="pDatosLlamada">datos de la llamada (ef empresa, usuario, log, idiomas, etc)</param>
        /// <returns></returns>
        public FormulaCalculada GetBaseExpandida(string Base_Rubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // The company source key comes from the ODBC connection string, except on PostgreSQL,
            // where an empty connection string is passed along with the database type and company.
            string lDNSEmpresa = "";
            if (pConnectionClass.TipoBaseDatos != TipoBD.PostgreSQL)
            {
                lDNSEmpresa = Utils.Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pDatosLlamada.Empresa);
            }
            else
            {
                // Es postgree
                lDNSEmpresa = Utils.Util.GetDNSFromConnectionString("", pConnectionClass.TipoBaseDatos, pDatosLlamada.Empresa);
            }

            // Each list is reloaded when it is still null or when the company source differs from
            // the last one. For calls with EsConLogIn set, a different user also triggers a
            // reload. GetEvolucion_SaldosContImportes clears EsConLogIn before expanding, so on
            // that path a user change alone keeps the cached lists.
            if (gRubros == null || (pDatosLlamada.EsConLogIn && !string.Equals(pDatosLlamada.Usuario, gUsuario) || !string.Equals(lDNSEmpresa, gOrigen)))
            {
                gRubros = dalSaldos.GetRubros(pConnectionClass, pDatosLlamada);
            }
            if (gBases == null || (pDatosLlamada.EsConLogIn && !string.Equals(pDatosLlamada.Usuario, gUsuario) || !string.Equals(lDNSEmpresa, gOrigen)))
            {
                gBases = dalSaldos.GetBases(pConnectionClass, pDatosLlamada);
            }
            if (gCapitulos == null || (pDatosLlamada.EsConLogIn && !string.Equals(pDatosLlamada.Usuario, gUsuario) || !string.Equals(lDNSEmpresa, gOrigen)))
            {
                gCapitulos = dalSaldos.GetCapitulos(pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
            }

            // The leaves are then sorted by rubro name, so callers iterate them in the same order
            // however the formula was written.
            FormulaCalculada lFormula = CalcularFormula(Base_Rubro, pDatosLlamada, pConnectionClass);

            lFormula.Rubros = lFormula.Rubros.OrderBy(s => s.Rubro).ToArray();

            // Recorded only after a successful expansion. If CalcularFormula throws, the previous
            // user and source stay, while any list reloaded above keeps its new content.
            gUsuario = pDatosLlamada.Usuario;
            gOrigen = lDNSEmpresa;

            return lFormula;
        }

        /// <summary>
        /// Reduces a formula to a FormulaCalculada of leaf rubros. The first term seeds the result
        /// after nested bases are unwrapped. AgregarTerminosFormula then merges every remaining
        /// term into it in order, and its merge rules decide which rubros survive.
        /// </summary>
        private FormulaCalculada CalcularFormula(string pBaseRubro, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            ExpandirBase lExpandir = new ExpandirBase();
            lExpandir.Rubros = gRubros;
            lExpandir.Bases = gBases;
            lExpandir.Capitulos = gCapitulos;

            // lBase and lTerminos start as the same list. The Skip(1).ToList() below gives
            // lTerminos its own copy of the terms after the first, so the later InsertRange calls
            // never touch lBase.
            List<TerminoClass> lTerminos = TerminosDeFormula.GetTerminos(pBaseRubro);
            List<TerminoClass> lBase = lTerminos;
            lTerminos = lTerminos.Skip(1).ToList();

            // cuando se expanden todos los terminos/bases que quedan son rubros hoja
            if (EsBase(lBase[0].Termino))
            {
                // While the first term is still a base, it is replaced by that base's own formula,
                // its terms' signs times the base's sign. The other terms of each nested formula
                // are prepended, so they are merged before the outer terms. Example: for "X+C"
                // where X = "A+B", the seed becomes A and the pending terms become B, C.
                while (EsBase(lBase[0].Termino))
                {
                    short lSignoBase = lBase[0].Signo;
                    lBase = TerminosDeFormula.GetTerminos(lExpandir.GetFormulaDeBase(lBase[0].Termino, pConnectionClass, pDatosLlamada));
                    // Multiplying by the parent's sign keeps a negated base's terms negated: for
                    // -X with X = A-B, the terms become -A and +B.
                    lBase.ForEach(x => x.Signo = (short)(x.Signo * lSignoBase));
                    lTerminos.InsertRange(0, lBase.Skip(1)); // esta dando vuelta la base 

                }
            }

            // se obtienen los rubros de la primer base
            FormulaCalculada lFormula = ObtenerFormula(lBase[0], lExpandir, pDatosLlamada, pConnectionClass);

            // The remaining terms, including those spliced in from nested first bases, are merged
            // in list order. Order matters because a removal only affects rubros that are already
            // present.
            AgregarTerminosFormula(lFormula, lExpandir, lTerminos, pDatosLlamada, pConnectionClass);
            
            return lFormula;
        }

        /// <summary>
        /// Merges each pending term into pFormula. A leaf term goes straight to
        /// AgregarTerminosFormulaAux. A base term is expanded here one level into its own formula,
        /// and each of the resulting terms is merged separately through the same helper.
        /// </summary>
        private void AgregarTerminosFormula(FormulaCalculada pFormula,
            ExpandirBase pExpandir, List<TerminoClass> pTerminos, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            foreach (TerminoClass lTermino in pTerminos)
            {
                // cuando se expanden todos los terminos/bases que quedan son rubros hoja
                if (EsBase(lTermino.Termino))
                {
                    string lBaseAux = pExpandir.GetFormulaDeBase(lTermino.Termino, pConnectionClass, pDatosLlamada);
                    // For a negative base term, the formula text is negated before parsing. Each
                    // '+' is parked as a placeholder, each '-' becomes '+', and each placeholder
                    // then becomes '-'. A leading '-' is added when the text had no sign in front.
                    // Example: A+B gives -A-B, and -A+B gives +A-B.
                    foreach (TerminoClass lTermCalculo in TerminosDeFormula.GetTerminos(lTermino.Signo > 0 ? lBaseAux :
                           TerminosDeFormula.CharEsSigno(lBaseAux[0]) ? lBaseAux.Replace("+", "???").Replace('-', '+').Replace("???", "-") : "-" + lBaseAux.Replace("+", "???").Replace('-', '+').Replace("???", "-")))
                    {
                        AgregarTerminosFormulaAux(pFormula, pExpandir, lTermCalculo, pDatosLlamada, pConnectionClass);
                    }
                }
                else
                {
                    AgregarTerminosFormulaAux(pFormula, pExpandir, lTermino, pDatosLlamada, pConnectionClass);
                }
            }
        }

        /// <summary>
        /// Merges the leaf rubros of one term into pFormula using presence rather than arithmetic.
        /// A rubro not yet listed is added only when its combined sign is positive, and it is
        /// stored with Signo 1. A rubro already listed is removed when the combined sign is
        /// negative. A negative rubro not yet listed, and a positive duplicate, are both ignored.
        /// </summary>
        private void AgregarTerminosFormulaAux(FormulaCalculada pFormula,
            ExpandirBase pExpandir, TerminoClass pTermino, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            // Works on a copy of the current rubros and assigns it back at the end, so
            // pFormula.Rubros is replaced rather than edited. The elements taken from the term's
            // expansion are added with their Signo overwritten.
            List<RubrosSigno> lStack = pFormula.Rubros.ToList();
            // cuando se expanden todos los terminos/bases que quedan son rubros hoja
            //se obtienen los rubros de la primer base
            FormulaCalculada lFormulaAux = ObtenerFormula(pTermino, pExpandir, pDatosLlamada, pConnectionClass);

            foreach (RubrosSigno lElem in lFormulaAux.Rubros)
            {
                // The ternary covers the whole product of the result sign, the expansion sign and
                // the term sign, so any product that is not positive maps to -1. Example: 1 × 1 ×
                // -1 gives -1, which removes the rubro if it is already listed.
                short lSignoNuevo = pFormula.Signo * lFormulaAux.Signo * pTermino.Signo > 0 ? (short)1 : (short)-1;

                RubrosSigno lRubroEnStack = lStack.Where(x => x.Rubro.Equals(lElem.Rubro)).FirstOrDefault();
                if (lRubroEnStack == null)
                {
                    if (lSignoNuevo > 0)
                    {
                        lElem.Signo = lSignoNuevo;
                        lStack.Add(lElem);
                    }
                }
                else if (lSignoNuevo.Equals((short)-1))
                {
                    lStack.Remove(lRubroEnStack);
                }
            }
            pFormula.Rubros = lStack.ToArray();
        }

        /// <summary>
        /// Evaluates one signed term through ExpandirBase.ObtenerSuma, with the sign written as a
        /// leading '-' in the text. When the message is exactly the not-found text for that signed
        /// name, the base list is taken as stale. The company's BufferPSIG is cleared, gBases is
        /// reloaded and the lookup is retried once; any other exception, or a second failure,
        /// propagates.
        /// </summary>
        private FormulaCalculada ObtenerFormula(TerminoClass pTermino, ExpandirBase pExpandir, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            string lBaseRubro = pTermino.Signo == -1 ? "-" + pTermino.Termino : pTermino.Termino;
            FormulaCalculada lFormula = null;
            try
            {
                lFormula = pExpandir.ObtenerSuma(lBaseRubro, pDatosLlamada, pConnectionClass);
            }
            catch (Exception ex)
            {
                // The match uses the full signed text, so a negative term only retries when the
                // thrown message carries the same '-' prefix.
                if (ex.Message.Equals("No se encontró la base " + lBaseRubro))
                {
                    var lUtilDal = UtilDalDataObjectEspecificos.Instance;
                    BufferPSIG.Instance(pDatosLlamada.EsLocalLlamada, true).BorrarBuffer(pDatosLlamada.Empresa);
                    gBases = dalSaldos.GetBases(pConnectionClass, pDatosLlamada);
                    // This replacement expander lives only inside this call. The caller's
                    // pExpandir, and with it any later terms in the same expansion, keeps the
                    // lists it was given, while gBases already holds the reloaded list.
                    pExpandir = new ExpandirBase();                    
                    pExpandir.Rubros = gRubros;
                    pExpandir.Bases = gBases;
                    pExpandir.Capitulos = gCapitulos;
                    lFormula = pExpandir.ObtenerSuma(lBaseRubro, pDatosLlamada, pConnectionClass);
                }
                else
                {
                    throw;
                }
            }
            return lFormula;
        }

        #endregion Operaciones recursivas de bases / rubros

        #region Operaciones de moneda

        /// <summary>
        /// Retorna el importe según la contabilidad
        /// MN: moneda nacional
        /// TR: moneda de tramite
        /// ME ó MR: moneda de origen
        /// CT: MR
        /// </summary>
        public double SaldoContable_Contabilidad(Importes pImporte, string pContabilidad)
        {
            // The checks use substring matching in this order: MN, then ME or MR, then TR, then
            // CT. A value containing more than one code resolves to the first match. ME, MR and CT
            // all return ImporteMR, and any other value throws.
            if (pContabilidad.Contains("MN"))
            {
                return pImporte.ImporteMN;
            }
            else if (pContabilidad.Contains("ME") || pContabilidad.Contains("MR"))
            {
                return pImporte.ImporteMR;
            }
            else if (pContabilidad.Contains("TR"))
            {
                return pImporte.ImporteTR;
            }
            else if (pContabilidad.Contains("CT"))
            {
                return pImporte.ImporteMR;
            }
            else
            {
                throw new Exception("No existe la contabilidad: " + pContabilidad);
            }

        }

        /// <summary>
        /// Retorna true si es me, mr ó ct, false si es mn o tr
        /// </summary>
        public bool SaldoContable_ContabilidadNoMNNoTR(string pContabilidad)
        {
            // MN and TR are tested first, so any value containing either returns false even if it
            // also contains ME, MR or CT. Values with none of the codes throw.
            if (pContabilidad.Contains("MN"))
            {
                return false;
            }
            else if (pContabilidad.Contains("TR"))
            {
                return false;
            }
            else if (pContabilidad.Contains("ME") || pContabilidad.Contains("MR") || pContabilidad.Contains("CT"))
            {
                return true;
            }
            else
            {
                throw new Exception("No existe la contabilidad: " + pContabilidad);
            }

        }

        #endregion Operaciones de moneda


        #region Auxiliares

        /// <summary>
        /// Treats a name as a base or formula when it starts with a letter or contains '+' or '-'
        /// anywhere. Anything else, such as a name starting with a digit, is handled as a leaf
        /// rubro. The string must not be empty, since pBase[0] throws on an empty one.
        /// </summary>
        private bool EsBase(string pBase)
        {
            return Char.IsLetter(pBase[0]) || pBase.Contains('+') || pBase.Contains('-');
        }

        /// <summary>
        /// Uses exact equality in all three currencies, so any non-zero residue counts as a
        /// movement. Results that have passed through Redondear are already cut to two decimals.
        /// </summary>
        private bool ImportesCero(Importes pImporte)
        {
            return (pImporte.ImporteMN == 0 && pImporte.ImporteMR == 0 && pImporte.ImporteTR == 0);
        }

        /// <summary>
        /// AjusteDebe and AjusteHaber are not part of the test, so a result carrying only
        /// adjustment amounts still counts as zero.
        /// </summary>
        private bool SaldosContablesCero(SaldosContablesImportes pSaldosContables)
        {
            return ImportesCero(pSaldosContables.Creditos) && ImportesCero(pSaldosContables.Debitos)
                && ImportesCero(pSaldosContables.SaldoInicial) && ImportesCero(pSaldosContables.SaldoFinal);
        }

        private void Redondear(Importes pImportes)
        {
            // Math.Round with two digits uses the default midpoint rule, which rounds halves to
            // the even digit: 0.125 becomes 0.12 and 0.375 becomes 0.38.
            pImportes.ImporteMN = Math.Round(pImportes.ImporteMN, 2);
            pImportes.ImporteMR = Math.Round(pImportes.ImporteMR, 2);
            pImportes.ImporteTR = Math.Round(pImportes.ImporteTR, 2);
        }

        /// <summary>
        /// Applies the two-decimal rounding to all six Importes of the result, including both
        /// adjustments.
        /// </summary>
        private void Redondear(ref SaldosContablesImportes pSaldosContables)
        {
            Redondear(pSaldosContables.AjusteDebe);
            Redondear(pSaldosContables.AjusteHaber);
            Redondear(pSaldosContables.Creditos);
            Redondear(pSaldosContables.Debitos);
            Redondear(pSaldosContables.SaldoFinal);
            Redondear(pSaldosContables.SaldoInicial);
        }

        #endregion Auxiliares

        #region saldos

        /// <summary>
        /// En esta funcion pusimos pBase directamente, a pesar de que se lo puede calcular con FormulaCalculada() porque
        /// de esta manera queda más claro que solo el sigo de la base puede ser -1.
        /// pBaseSigno debe ser -1 0 1.
        /// </summary>
        public Importes GetSaldoFinal(bool pAl_dia, string pBase, string pCodigo, bool pEsGrupo, DateTime pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out DateTime pUltimaFecha, bool pSoyEvolucion, string pContabilidad)
        {
            // Returns the closing balance for the range from the first day of pFecha's month up to
            // pFecha, adding or subtracting the result of each code in pCodigo. pUltimaFecha ends
            // as the latest FechaUltimoMovimiento seen across the codes, or stays
            // DateTime.MinValue.
            if (string.IsNullOrEmpty(pBase))
                throw new Exception("No se puede cacular saldo de una Base nula");

            Importes lImportesRetorno = new Importes();
            lImportesRetorno.ImporteMN = 0;
            lImportesRetorno.ImporteMR = 0;
            lImportesRetorno.ImporteTR = 0;
            pUltimaFecha = DateTime.MinValue;

            #region evitar que se lance una excepcion cuando hay un código nulo
            if (pCodigo == null)
            {
                pCodigo = "";
            }
            #endregion

            //Se manejan las dobles condiciones porque al llamar desde el generador de informes si se carga un
            //casillero con un código manual, este no tiene el signo al comienzo. Is quiere obtener el saldo de ese
            //casillero pasa que el if entraba y el split se torna inválido. Para arreglar eso entramos a preguntar
            //dos veces si el código tiene signo al comienza, pero de otra forma no se podría.
            if (!String.IsNullOrEmpty(pCodigo) && !TerminosDeFormula.CharEsSigno(pCodigo[0]))
            {
                // A code without a leading sign counts as positive, so X becomes +X and then
                // splits as a one-term list.
                pCodigo = "+" + pCodigo;
            }
            // Example: "+A-B" splits into "", "A", "B". The leading empty entries are skipped,
            // giving A and B.
            string[] lCodigos = pCodigo.Split(new char[] { '+', '-' }).SkipWhile(x => String.IsNullOrEmpty(x)).ToArray();
            // Collects the sign before each code, so lSignos[i] lines up with lCodigos[i].
            List<char> lSignos = pCodigo.SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList();
            // Reduces the character list to signs only: each pass takes the current sign and skips
            // ahead to the next one. For +A-B the passes take '+' and then '-', and the list ends
            // empty.
            List<char> lSignosAux = new List<char>();
            while (lSignos.Count() > 0)
            {
                lSignosAux.Add(lSignos[0]);
                lSignos = lSignos.Skip(1).SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList();
            }
            lSignos = lSignosAux;
            int i = 0;

            // An empty code splits into nothing, so a single pass with an empty code is forced.
            // That pass never reads lSignos, because the IsNullOrEmpty test below short-circuits
            // first.
            if (lCodigos.Count() == 0)
                lCodigos = new string[] { "" };

            foreach (string lCodigo in lCodigos)
            {
                // Permission is checked per code before any balance is read. A denied rubro, or
                // rubro and code pair, throws and stops the whole sum.
                PermisosRubroCodigo(pBase, lCodigo, pDatosLlamada, pConnectionClass);

                RubrosSigno lBaseSigno = new RubrosSigno();
                lBaseSigno.Rubro = pBase; // el signo está adelante del código en codigoConSigno, el signo lado al rubro/base (o el primer código si hay más de uno)

                // Only the Rubro of lBaseSigno is read downstream, so its default Signo has no
                // effect; the base's own sign comes from its expansion.
                SaldosContablesImportes lSaldosContables = GetEvolucion_SaldosContImportes(pAl_dia, lBaseSigno, lCodigo, pEsGrupo, "", new DateTime(pFecha.Year, pFecha.Month, 1), pFecha, pConnectionClass, pDatosLlamada, null, null, pSoyEvolucion, pContabilidad);
                if (lSaldosContables == null)
                    lSaldosContables = new SaldosContablesImportes();

                // lSignos[i] pairs the i-th code with the i-th sign collected above, and a '-'
                // subtracts that code's closing balance in all three currencies.
                if (String.IsNullOrEmpty(lCodigo) || lSignos[i] == '+')
                {
                    lImportesRetorno.ImporteMN = lImportesRetorno.ImporteMN + lSaldosContables.SaldoFinal.ImporteMN;
                    lImportesRetorno.ImporteMR = lImportesRetorno.ImporteMR + lSaldosContables.SaldoFinal.ImporteMR;
                    lImportesRetorno.ImporteTR = lImportesRetorno.ImporteTR + lSaldosContables.SaldoFinal.ImporteTR;
                }
                else
                {
                    lImportesRetorno.ImporteMN = lImportesRetorno.ImporteMN - lSaldosContables.SaldoFinal.ImporteMN;
                    lImportesRetorno.ImporteMR = lImportesRetorno.ImporteMR - lSaldosContables.SaldoFinal.ImporteMR;
                    lImportesRetorno.ImporteTR = lImportesRetorno.ImporteTR - lSaldosContables.SaldoFinal.ImporteTR;
                }
                i++;

                // Only a later date replaces the current one, so the out value ends as the maximum
                // across all codes.
                if(DateTime.Compare(pUltimaFecha, lSaldosContables.FechaUltimoMovimiento) < 0)
                {
                    pUltimaFecha = lSaldosContables.FechaUltimoMovimiento;
                }
            }


            return lImportesRetorno;
        }

        /// <summary>
        /// En esta funcion pusimos pBase directamente, a pesar de que se lo puede calcular con FormulaCalculada() porque
        /// de esta manera queda más claro que solo el sigo de la base puede ser -1.
        /// pBaseSigno debe ser -1 0 1.
        /// </summary>
        public Importes GetSaldoInicial(bool pAl_dia, string pBase, string pCodigo, bool pEsGrupo, DateTime pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out DateTime pUltimaFecha, bool? pAnalizaApertura, List<Tuple<string, string>> pPkList, bool pSoyEvolucion, string pContabilidad)
        {
            // Mirrors GetSaldoFinal for the opening balance, summing SaldoInicial over the range
            // from pFecha to the last day of its month. pAnalizaApertura and pPkList are passed
            // through; a null pAnalizaApertura lets the apertura check depend on how many leaf
            // rubros the base expands to.
            if (string.IsNullOrEmpty(pBase))
                throw new Exception("No se puede cacular saldo de una Base nula");

            Importes lImportesRetorno = new Importes();
            lImportesRetorno.ImporteMN = 0;
            lImportesRetorno.ImporteMR = 0;
            lImportesRetorno.ImporteTR = 0;
            pUltimaFecha = DateTime.MinValue;

            if (pCodigo == null)
            {
                pCodigo = "";
            }

            //Se manejan las dobles condiciones porque al llamar desde el generador de informes si se carga un
            //casillero con un código manual, este no tiene el signo al comienzo. Is quiere obtener el saldo de ese
            //casillero pasa que el if entraba y el split se torna inválido. Para arreglar eso entramos a preguntar
            //dos veces si el código tiene signo al comienza, pero de otra forma no se podría.
            if (!String.IsNullOrEmpty(pCodigo) && !TerminosDeFormula.CharEsSigno(pCodigo[0]))
            {
                pCodigo = "+" + pCodigo;
            }
            string[] lCodigos = pCodigo.Split(new char[] { '+', '-' }).SkipWhile(x => String.IsNullOrEmpty(x)).ToArray();
            List<char> lSignos = pCodigo.SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList();
            List<char> lSignosAux = new List<char>();
            while (lSignos.Count() > 0)
            {
                lSignosAux.Add(lSignos[0]);
                lSignos = lSignos.Skip(1).SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList();
            }
            lSignos = lSignosAux;
            int i = 0;

            if (lCodigos.Count() == 0)
                lCodigos = new string[] { "" };

            foreach (string lCodigo in lCodigos)
            {
                PermisosRubroCodigo(pBase, lCodigo, pDatosLlamada, pConnectionClass);
                RubrosSigno lBaseSigno = new RubrosSigno();
                lBaseSigno.Rubro = pBase; // el signo está adelante del código en codigoConSigno, el signo lado al rubro/base (o el primer código si hay más de uno)
                // Example: pFecha 15 March gives the range 15 to 31 March. DaysInMonth gives 28 or
                // 29 for February depending on the year.
                SaldosContablesImportes lSaldosContables = GetEvolucion_SaldosContImportes(pAl_dia, lBaseSigno, lCodigo, pEsGrupo, "", pFecha, new DateTime(pFecha.Year, pFecha.Month, DateTime.DaysInMonth(pFecha.Year, pFecha.Month)), pConnectionClass, pDatosLlamada, pAnalizaApertura, pPkList, pSoyEvolucion, pContabilidad);
                if (lSaldosContables == null)
                    lSaldosContables = new SaldosContablesImportes();

                if (String.IsNullOrEmpty(lCodigo) || lSignos[i] == '+')
                {
                    lImportesRetorno.ImporteMN = lImportesRetorno.ImporteMN + lSaldosContables.SaldoInicial.ImporteMN;
                    lImportesRetorno.ImporteMR = lImportesRetorno.ImporteMR + lSaldosContables.SaldoInicial.ImporteMR;
                    lImportesRetorno.ImporteTR = lImportesRetorno.ImporteTR + lSaldosContables.SaldoInicial.ImporteTR;
                }
                else
                {
                    lImportesRetorno.ImporteMN = lImportesRetorno.ImporteMN - lSaldosContables.SaldoInicial.ImporteMN;
                    lImportesRetorno.ImporteMR = lImportesRetorno.ImporteMR - lSaldosContables.SaldoInicial.ImporteMR;
                    lImportesRetorno.ImporteTR = lImportesRetorno.ImporteTR - lSaldosContables.SaldoInicial.ImporteTR;
                }
                i++;

                if (DateTime.Compare(pUltimaFecha, lSaldosContables.FechaUltimoMovimiento) < 0)
                {
                    pUltimaFecha = lSaldosContables.FechaUltimoMovimiento;
                }
            }


            return lImportesRetorno;
        }

        /// <summary>
        /// Sums period movements per code according to pCredito_debito_evolucion. The Credito value
        /// takes credits and the Debito value takes debits. Any other value takes credits minus
        /// debits, multiplied by the sign stored in SignoRubro. Codes carrying '-' are subtracted.
        /// </summary>
        public Importes EvolucionSaldo(bool pAl_dia, int pCredito_debito_evolucion, string pBase, string pCodigo, bool pEsGrupo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref DateTime pUltimaFecha, bool pSoyEvolucion, string pContabilidad)
        {
            Importes lImporte = new Importes();
            lImporte.ImporteMN = 0;
            lImporte.ImporteMR = 0;
            lImporte.ImporteTR = 0;

            //Se manejan las dobles condiciones porque al llamar desde el generador de informes si se carga un
            //casillero con un código manual, este no tiene el signo al comienzo. Is quiere obtener el saldo de ese
            //casillero pasa que el if entraba y el split se torna inválido. Para arreglar eso entramos a preguntar
            //dos veces si el código tiene signo al comienza, pero de otra forma no se podría.
            if (!String.IsNullOrEmpty(pCodigo) && !TerminosDeFormula.CharEsSigno(pCodigo[0]))
            {
                pCodigo = "+" + pCodigo;
            }
            // As in the balance methods, a null code is tolerated and leads to a single pass with
            // no code.
            string[] lCodigos = pCodigo != null ? pCodigo.Split(new char[] { '+', '-' }).SkipWhile(x => String.IsNullOrEmpty(x)).ToArray() : null;
            List<char> lSignos = pCodigo != null ? pCodigo.SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList() : new List<char>();
            List<char> lSignosAux = new List<char>();
            while (lSignos.Count() > 0)
            {
                lSignosAux.Add(lSignos[0]);
                lSignos = lSignos.Skip(1).SkipWhile(x => !TerminosDeFormula.CharEsSigno(x)).ToList();
            }
            lSignos = lSignosAux;
            int i = 0;

            if (lCodigos == null || lCodigos.Count() == 0)
                lCodigos = new string[] { "" };

            foreach (string lCodigo in lCodigos)
            {
                RubrosSigno lBaseSigno = new RubrosSigno();
                lBaseSigno.Rubro = pBase; // el signo está adelante del código en codigoConSigno, el signo lado al rubro/base (o el primer código si hay más de uno)

                PermisosRubroCodigo(pBase, lCodigo, pDatosLlamada, pConnectionClass);

                // Unlike the two balance getters, the caller's exact from and to dates are passed,
                // so with pAl_dia both ends can be trimmed to the day.
                SaldosContablesImportes lSaldosContables = GetEvolucion_SaldosContImportes(pAl_dia, lBaseSigno, lCodigo, pEsGrupo, "", pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, null, null, pSoyEvolucion, pContabilidad);

                if (lSaldosContables == null)
                    lSaldosContables = new SaldosContablesImportes();

                if (String.IsNullOrEmpty(lCodigo) || lSignos[i] == '+')
                {
                    if (pCredito_debito_evolucion == ((int)Credito_DebitoEvolucion.Credito))
                    {
                        lImporte.ImporteMN = lImporte.ImporteMN + lSaldosContables.Creditos.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR + lSaldosContables.Creditos.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR + lSaldosContables.Creditos.ImporteTR;
                    }
                    else if (pCredito_debito_evolucion == (int)Credito_DebitoEvolucion.Debito)
                    {
                        lImporte.ImporteMN = lImporte.ImporteMN + lSaldosContables.Debitos.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR + lSaldosContables.Debitos.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR + lSaldosContables.Debitos.ImporteTR;
                    }
                    else
                    {
                        // Example of the net value: credits 100, debits 30 and SignoRubro -1 give
                        // (100 - 30) × -1 = -70, which is added for a '+' code.
                        Importes lImporteAux = Utils.Util.OperarImportes(lSaldosContables.Creditos, lSaldosContables.Debitos, "-");
                        lImporteAux = Utils.Util.OperarImportes(lImporteAux, Convert.ToInt32(lSaldosContables.SignoRubro), "*");
                        lImporte.ImporteMN = lImporte.ImporteMN + lImporteAux.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR + lImporteAux.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR + lImporteAux.ImporteTR;
                    }

                }
                else
                {
                    if (pCredito_debito_evolucion == (int)Credito_DebitoEvolucion.Credito)
                    {
                        lImporte.ImporteMN = lImporte.ImporteMN - lSaldosContables.Creditos.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR - lSaldosContables.Creditos.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR - lSaldosContables.Creditos.ImporteTR;
                    }
                    else if (pCredito_debito_evolucion == (int)Credito_DebitoEvolucion.Debito)
                    {
                        lImporte.ImporteMN = lImporte.ImporteMN - lSaldosContables.Debitos.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR - lSaldosContables.Debitos.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR - lSaldosContables.Debitos.ImporteTR;
                    }
                    else
                    {
                        // Same net value as above, but subtracted for a '-' code; with the
                        // previous numbers the total moves by +70.
                        Importes lImporteAux = Utils.Util.OperarImportes(lSaldosContables.Creditos, lSaldosContables.Debitos, "-");
                        lImporteAux = Utils.Util.OperarImportes(lImporteAux, Convert.ToInt32(lSaldosContables.SignoRubro), "*");
                        lImporte.ImporteMN = lImporte.ImporteMN - lImporteAux.ImporteMN;
                        lImporte.ImporteMR = lImporte.ImporteMR - lImporteAux.ImporteMR;
                        lImporte.ImporteTR = lImporte.ImporteTR - lImporteAux.ImporteTR;
                    }

                }
                i++;
            }
            return lImporte;
        }



        #region GetEvolucionSaldosContables (los nombres de los métodos y algunos parámetros pueden ser engañosos, no tomarlos al pie de la letra. ej punteroRubro es punteroRubroCodigo)
        // Para determinar si son de uno en uno o de a meses se usa el parámetro pMes

        private SaldosContablesImportes GetEvolucionSaldosContables_Mes(bool pAl_dia, RubrosSigno pRubroSigno, string pCodigo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, bool pAnalizarApertura, List<Tuple<string, string>> p_pkList, bool pSoyEvolucion)
        {
            // Called from GetEvolucion_SaldosContImportes for a single non-base rubro with
            // apertura analysis on and no code. Both dates are cut to the first of their month, so
            // only whole months are read. Each pointer's totals are added or subtracted by
            // pRubroSigno.Signo. With no pointers and analysis on, it throws when apertura is not
            // N or tipo is empty; otherwise it returns an empty result.
            SaldosContablesImportes lSaldos = null;
            SaldosContablesImportes lSaldosAnteriores = new SaldosContablesImportes();

            DateTime lFecha1 = new DateTime(pFechaDesde.Year, pFechaDesde.Month, 1);
            DateTime lFecha2 = new DateTime(pFechaHasta.Year, pFechaHasta.Month, 1);

            // Sets Entidad on the caller's own DatosLlamada, so the value is still there after
            // this call returns.
            pDatosLlamada.Entidad = "SaldoContable";

            //En caso de no pasar punteros => obtenemos todos los que tenemos de ese rubro
            List<DALDataObject.CIntField> lPuntero;

            if (String.IsNullOrEmpty(pCodigo))
            {
                lPuntero = dalSaldos.ObtenerPunteroRubro(pRubroSigno.Rubro, pConnectionClass, pDatosLlamada);
            }
            else
            {
                lPuntero = dalSaldos.ObtenerPunteroRubroCodigo(pCodigo, pRubroSigno.Rubro, "", pConnectionClass, pDatosLlamada);
            }

            if (lPuntero.Count != 0)
            {
                //Busco los punteros sintéticos de la base que estoy buscando
                foreach (CIntField lPunteroAux in lPuntero)
                {

                    // The DAL receives mode 1 here, while the statistics methods pass 2.
                    lSaldos = dalSaldos.EvolucionSaldosContablesMes_puntero(lPunteroAux.Value, lFecha1, lFecha2, pConnectionClass, 1, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada, pSoyEvolucion);

                    // Si el rubro no se encuentra especificado en el dal => lanza excepcion, en este caso la excepcion es esperada
                    DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                    // Name and currency come from the rubro record and are copied onto both the
                    // pointer result and the accumulator before they are combined.
                    lSaldos.NombreRubro = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                    lSaldos.MonedaRubro = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "moneda", pConnectionClass, pDatosLlamada).ResponseValue;
                    lSaldosAnteriores.NombreRubro = lSaldos.NombreRubro;
                    lSaldosAnteriores.MonedaRubro = lSaldos.MonedaRubro;
                    if (!String.IsNullOrEmpty(pCodigo))
                    {
                        lSaldos.NombreCodigo = lDatosEntidades.DatoCodigo(pCodigo, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                    }

                    // Only a Signo of exactly 1 adds; any other value, including 0, subtracts.
                    if (pRubroSigno.Signo == 1)
                    {
                        lSaldosAnteriores = Utils.Util.OperarSaldosContImportes(lSaldosAnteriores, lSaldos, "+");
                    }
                    //En caso de ser un rubro-hoja con signo negativo => invierte el mismo
                    else
                    {
                        lSaldosAnteriores = Utils.Util.OperarSaldosContImportes(lSaldosAnteriores, lSaldos, "-");
                    }
                }
            }
            else
            {
                //Es imposible que no haya ningún puntero en el rubro: se forza la creación del sldcnt vacío => runcntmes
                //Una de las posibilidades por las que esto ocurriría es si el rubro es un rubro hoja sin apertura
                //En tal caso debo arrojar una excepción

                DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                
                // Both lookups run even when pAnalizarApertura is false, because they come before
                // the check.
                string lApertura = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "apertura", pConnectionClass, pDatosLlamada).ResponseValue;

                string lTipo = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "tipo", pConnectionClass, pDatosLlamada).ResponseValue;
                //(lTipo == "" => rubro es una base)

                if ((lApertura != "N" || lTipo == "") & pAnalizarApertura)
                {
                    throw new Exception("Rubro sin apertura");
                }
            }
            return lSaldosAnteriores;
        }

        //Obtiene los anteriores
        private void GetEvolucionSaldosContables_AlDia(ref SaldosContablesImportes saldosAnteriores, bool pAl_dia, RubrosSigno pRubroSigno, string pCodigo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, List<Tuple<string, string>> pPkList, bool pSoyEvolucion)
        {
            // Trims whole-month totals in saldosAnteriores to exact days. If pFechaDesde is not
            // the first of its month, the DAL slice for the day before is removed from debits and
            // credits, and its credits minus debits are added to SaldoInicial. If pFechaHasta is
            // not the month's last day, the slice for the day after is removed, and its debits
            // minus credits are added to SaldoFinal.
            SaldosContablesImportes lSaldosAnterioresAux = new SaldosContablesImportes();

            DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);

            string lMoneda = lDatosEntidades.DatoParamSistema("monesis", pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada).ResponseValue;

            bool esMoneda = false;

            // saldosAnteriores.MonedaRubro must be set, since Trim throws on null. esMoneda tells
            // the DAL whether the rubro's currency equals the system parameter monesis.
            if (String.Equals(saldosAnteriores.MonedaRubro.Trim(), lMoneda.Trim()))
            {
                esMoneda = true;
            }

            // Example: pFechaDesde 15 March is not 1 March, so the slice requested for 14 March is
            // taken out of the period figures and moved into the opening balance.
            if (pFechaDesde != new DateTime(pFechaDesde.Year, pFechaDesde.Month, 1))
            {
                lSaldosAnterioresAux = dalSaldos.EvolucionSaldosContablesAlDia(true, pRubroSigno, pCodigo, "", false, pFechaDesde.AddDays(-1), esMoneda, pConnectionClass, pDatosLlamada, null, pSoyEvolucion);
                saldosAnteriores.Debitos = Utils.Util.OperarImportes(saldosAnteriores.Debitos, lSaldosAnterioresAux.Debitos, "-");
                saldosAnteriores.Creditos = Utils.Util.OperarImportes(saldosAnteriores.Creditos, lSaldosAnterioresAux.Creditos, "-");
                saldosAnteriores.SaldoInicial = Utils.Util.OperarImportes(saldosAnteriores.SaldoInicial, Utils.Util.OperarImportes(lSaldosAnterioresAux.Creditos, lSaldosAnterioresAux.Debitos, "-"), "+");
            }

            // Example: pFechaHasta 20 March differs from 31 March, so the slice requested for 21
            // March is removed from the period figures and folded into SaldoFinal.
            if (pFechaHasta != new DateTime(pFechaHasta.Year, pFechaHasta.Month, DateTime.DaysInMonth(pFechaHasta.Year, pFechaHasta.Month)))
            {
                lSaldosAnterioresAux = dalSaldos.EvolucionSaldosContablesAlDia(false, pRubroSigno, pCodigo, "", false, pFechaHasta.AddDays(1), esMoneda, pConnectionClass, pDatosLlamada, null, pSoyEvolucion);
                saldosAnteriores.Debitos = Utils.Util.OperarImportes(saldosAnteriores.Debitos, lSaldosAnterioresAux.Debitos, "-");
                saldosAnteriores.Creditos = Utils.Util.OperarImportes(saldosAnteriores.Creditos, lSaldosAnterioresAux.Creditos, "-");
                saldosAnteriores.SaldoFinal = Utils.Util.OperarImportes(saldosAnteriores.SaldoFinal, (Utils.Util.OperarImportes(lSaldosAnterioresAux.Debitos, lSaldosAnterioresAux.Creditos, "-")), "+");
            }
        }

        /// <summary>
        /// Computes the figures for one leaf rubro. It finds the rubro's pointers, reads each
        /// pointer's whole-month totals, trims them to exact days when pAl_dia is set, and adds
        /// every pointer's result with '+'. The leaf's own sign is not applied here;
        /// GetEvolucion_SaldosContImportes does that. With no pointers, the apertura or view checks
        /// below may throw; otherwise an empty result is returned.
        /// </summary>
        private SaldosContablesImportes GetEvolucionSaldosContables_RubroHoja(bool pAl_dia, RubrosSigno pRubroSigno, string pCodigo, string pVista, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, bool pAnalizarApertura, List<Tuple<string, string>> pPkList, bool pSoyEvolucion)
        {

            SaldosContablesImportes lSaldos_mes = null;
            SaldosContablesImportes lSaldos_Evolucion = null;
            SaldosContablesImportes lSaldos = new SaldosContablesImportes();

            DateTime lFecha1 = new DateTime(pFechaDesde.Year, pFechaDesde.Month, 1);
            DateTime lFecha2 = new DateTime(pFechaHasta.Year, pFechaHasta.Month, 1);

            pDatosLlamada.Entidad = "SaldoContable";

            //En caso de no pasar punteros => obtenemos todos los que tenemos de ese rubro
            List<DALDataObject.CIntField> lPuntero;

            // A code made only of commas, such as ",,", counts as no code, so every pointer of the
            // rubro is read.
            if (String.IsNullOrEmpty(pCodigo) || string.IsNullOrEmpty(pCodigo.Replace(",", "")))
            {
                lPuntero = dalSaldos.ObtenerPunteroRubro(pRubroSigno.Rubro, pConnectionClass, pDatosLlamada);
            }
            else
            {
                lPuntero = dalSaldos.ObtenerPunteroRubroCodigo(pCodigo, pRubroSigno.Rubro, pVista, pConnectionClass, pDatosLlamada);
            }

            if (lPuntero.Count != 0)
            {
                //Busco los punteros sintéticos de la base que estoy buscando
                foreach (CIntField lPunteroAux in lPuntero)
                {
                    lSaldos_Evolucion = dalSaldos.EvolucionSaldosContablesMes_puntero(lPunteroAux.Value, lFecha1, lFecha2, pConnectionClass, 1, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada, pSoyEvolucion);

                    // Si el rubro no se encuentra especificado en el dal => lanza excepcion, en este caso la excepcion es esperada
                    DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                    lSaldos_Evolucion.NombreRubro = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                    lSaldos_Evolucion.MonedaRubro = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "moneda", pConnectionClass, pDatosLlamada).ResponseValue;
                    if (!String.IsNullOrEmpty(pCodigo) && String.IsNullOrEmpty(pVista))
                    {
                        // Every exception from the name lookup is caught. Only the "** No Definido
                        // **" message sets a placeholder name; any other message leaves
                        // NombreCodigo unset and processing continues.
                        try
                        {
                            lSaldos_Evolucion.NombreCodigo = lDatosEntidades.DatoCodigo(pCodigo, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Equals("** No Definido **"))
                            {
                                lSaldos_Evolucion.NombreCodigo = "** No Definido **";
                            }
                        }
                    }

                    // Same day trimming as GetEvolucionSaldosContables_AlDia, but done per pointer
                    // and with pVista and pPkList passed to the DAL.
                    if (pAl_dia)
                    {
                        string lMoneda = lDatosEntidades.DatoParamSistema("monesis", pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada).ResponseValue;

                        bool esMoneda = false;

                        if (String.Equals(lSaldos_Evolucion.MonedaRubro.Trim(), lMoneda.Trim()))
                        {
                            esMoneda = true;
                        }
                        if (pFechaDesde != new DateTime(pFechaDesde.Year, pFechaDesde.Month, 1))
                        {
                            lSaldos_mes = dalSaldos.EvolucionSaldosContablesAlDia(true, pRubroSigno, pCodigo, pVista, false, pFechaDesde.AddDays(-1), esMoneda, pConnectionClass, pDatosLlamada, pPkList, pSoyEvolucion);
                            lSaldos_Evolucion.Debitos = Utils.Util.OperarImportes(lSaldos_Evolucion.Debitos, lSaldos_mes.Debitos, "-");
                            lSaldos_Evolucion.Creditos = Utils.Util.OperarImportes(lSaldos_Evolucion.Creditos, lSaldos_mes.Creditos, "-");
                            lSaldos_Evolucion.SaldoInicial = Utils.Util.OperarImportes(lSaldos_Evolucion.SaldoInicial, Utils.Util.OperarImportes(lSaldos_mes.Creditos, lSaldos_mes.Debitos, "-"), "+");
                        }

                        if (pFechaHasta != new DateTime(pFechaHasta.Year, pFechaHasta.Month, DateTime.DaysInMonth(pFechaHasta.Year, pFechaHasta.Month)))
                        {
                            lSaldos_mes = dalSaldos.EvolucionSaldosContablesAlDia(false, pRubroSigno, pCodigo, pVista, false, pFechaHasta.AddDays(1), esMoneda, pConnectionClass, pDatosLlamada, pPkList, pSoyEvolucion);
                            lSaldos_Evolucion.Debitos = Utils.Util.OperarImportes(lSaldos_Evolucion.Debitos, lSaldos_mes.Debitos, "-");
                            lSaldos_Evolucion.Creditos = Utils.Util.OperarImportes(lSaldos_Evolucion.Creditos, lSaldos_mes.Creditos, "-");
                            lSaldos_Evolucion.SaldoFinal = Utils.Util.OperarImportes(lSaldos_Evolucion.SaldoFinal, (Utils.Util.OperarImportes(lSaldos_mes.Debitos, lSaldos_mes.Creditos, "-")), "+");
                        }
                    }

                    lSaldos = Utils.Util.OperarSaldosContImportes(lSaldos_Evolucion, lSaldos, "+");
                } // cierra foreach    
            }
            else
            {
                //Es imposible que no haya ningún puntero en el rubro: se forza la creación del sldcnt vacío => runcntmes
                //Una de las posibilidades por las que esto ocurriría es si el rubro es un rubro hoja sin apertura
                //En tal caso debo arrojar una excepción
                if (String.IsNullOrEmpty(pVista))
                {
                    // Plain rubro case: it throws only when analysis is on and either apertura is
                    // not N or tipo is empty.
                    DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                    string lApertura = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "apertura", pConnectionClass, pDatosLlamada).ResponseValue;
                    string lTipo = lDatosEntidades.DatoRubro(pRubroSigno.Rubro, "tipo", pConnectionClass, pDatosLlamada).ResponseValue;

                    //(lTipo == "" => rubro es una base)
                    if ((lApertura != "N" || lTipo == "") && pAnalizarApertura)
                    {
                        throw new Exception("Rubro sin apertura");
                    }
                }
                else
                {
                    // View case: the rubro needs a view definition, which shows up as a non-empty
                    // rubro value from DatoRubroVista; without it the method throws.
                    DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                    // Acá esta mal el tema de las aperturas, porque aqui no
                    // se verifica si el rubro tiene o no definición de apertura
                    // para un analisis vista
                    string lRubro = lDatosEntidades.DatoRubroVista(pRubroSigno.Rubro, "rubro", pConnectionClass, pDatosLlamada).ResponseValue;
                    if (string.IsNullOrEmpty(lRubro))
                    {
                        throw new Exception("Rubro sin apertura por vistas");
                    }
                }
            }

            return lSaldos;
        }

        // este if gigante saca todos los punteros posibles de sldcnt. ademas hace TODAS las verificaciones necesarias 

        /// <summary>
        /// Este método llama a getEvolucionSaldosContables_rubroHoja(), por cada rubro que forma parte de pBase.
        /// Y retorna un SaldosContables. Puede llamar al método con una fecha, o bien puede llamarlo con dos.
        /// Si lo llamamos con una sola fecha, por ejemplo: SaldosContablesImportes sc = getEvolucionSaldosContables_SaldosContImportes(pBase, pCodigo, false, false, fecha, fecha, capitulos, rubros, bases, root);
        /// arroja una posición: Nos da el saldo que había en esa fecha tomometálico pero el ímporte de esa fecha en particular. Si este fuese grande el saldo que expresmeos sería muy grande.
        /// Sin embargo si tenemos la fecha desde, 1/1/2013, por ejemplo y fecha hasta 31/1/2013: SaldosContablesImportes sc = getEvolucionSaldosContables_SaldosContImportes(pBase, pCodigo, false, false, fecha1, fecha2, capitulos, rubros, bases, root);
        /// Tenemos el saldo que había el 1/1/2013 y los movimientos que ocurrieron durante ese mes. A diferencia de si tuviésemos solo la fecha 15/1/2013. Donde tendríamos el saldo que había antes del 15/1/2013 y los movimientos que hubo de ahí en adelante.
        /// </summary>
        /// <returns></returns>
        public SaldosContablesImportes GetEvolucion_SaldosContImportes(bool pAl_dia, RubrosSigno pBaseSigno, string pCodigo, bool pEsGrupo, string pVista, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, bool? pAnalizaApertura, List<Tuple<string, string>> pPkList, bool pSoyEvolucion, string pContabilidad)
        {
            // Only pBaseSigno.Rubro is read; its Signo is ignored. The sign comes from the
            // expansion's Signo and is applied once at the end, together with the rounding. When
            // no leaf produced a result, an empty, unsigned and unrounded SaldosContablesImportes
            // is returned instead of null.
            SaldosContablesImportes lSaldosContables = new SaldosContablesImportes();
            SaldosContablesImportes lSaldoRubro = null;

            if (String.IsNullOrEmpty(pBaseSigno.Rubro))
                throw new Exception("No se puede cacular saldo de una Base nula");

            //Obtenemos los rubros ocntenidos en la BASE
            pDatosLlamada.EsConLogIn = false;

            // EsConLogIn was just cleared on the caller's own object. This expansion therefore
            // reloads lists only on a company source change, and later calls that reuse the same
            // DatosLlamada keep the flag cleared.
            FormulaCalculada lBaseExpandida = GetBaseExpandida(pBaseSigno.Rubro, pConnectionClass, pDatosLlamada);
            // si se llamo a la funcion con logIn = true y ocurrio un cambio de empresa
            // el ExpandirBases no guarda los datos de las bases y rubros de forma correcta

            DALDatosEntidades lDatosEntidades = new DALDataObjectEspecificos.DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            bool lAnalizarApertura;
            // For ME, MR and CT, every leaf rubro is loaded together with a permission flag. A
            // denied rubro throws PermisoException, and so do leaves whose Moneda values differ.
            if (!string.IsNullOrEmpty(pContabilidad) && SaldoContable_ContabilidadNoMNNoTR(pContabilidad)) //si no es MN o TRMITE, tienen que ser todos los rubros de la misma moneda
            {
                List<DBRubro> lRubros = new List<DBRubro>();
                foreach (RubrosSigno lRubro in lBaseExpandida.Rubros)
                {
                    bool lTienePermiso = true;
                    DBRubro lDBRubro = lDatosEntidades.GetRubro(lRubro.Rubro, pConnectionClass, pDatosLlamada, ref lTienePermiso);

                    if (!lTienePermiso)
                        throw new Utils.PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + lRubro);

                    lRubros.Add(lDBRubro);
                }
                if (lRubros.Select(x => x.Moneda.Value).Distinct().Count() > 1)
                    throw new PermisoException("No se puede realizar el cálculo solicitado para la contabilidad: " + pContabilidad);

            }
            #region se definen las variables necesarias, ademas de que se verifican algunos datos
            // GetPosicionRubros passes false, which turns the check off. GetSaldoFinal,
            // EvolucionSaldo and GetEstadoCuenta pass null, and GetSaldoInicial forwards its own
            // value.
            if (!pAnalizaApertura.HasValue)
            {
                lAnalizarApertura = lBaseExpandida.Rubros.Count() == 1; // en caso de una base con dos rubros, al evaluar el primero si no tiene apertura tiraba excepción (si se analiza imp/spi el 27/05/2015). ahora se evalua si solo tiene un rubro.
            }
            else
            {
                lAnalizarApertura = (bool)pAnalizaApertura;
            }
            #endregion se definen las variables necesarias, ademas de que se verifican algunos datos

            if (!pEsGrupo)
            {
                //recorremos todas las bases y devolvemos la acumulacion de resultados.
                if (EsBase(pBaseSigno.Rubro) || !lAnalizarApertura || !String.IsNullOrEmpty(pCodigo))
                {
                    // This path is taken for formulas, when the apertura check is off, or when a
                    // code is given. Names, currency, last movement date and adjustments are
                    // copied from each leaf just before its amounts are combined.
                    foreach (RubrosSigno rubro in lBaseExpandida.Rubros)
                    {
                        lSaldosContables = GetEvolucionSaldosContables_RubroHoja(pAl_dia, rubro, pCodigo, pVista, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, lAnalizarApertura, pPkList, pSoyEvolucion);
                        if (lSaldosContables != null)
                        {
                            if (lSaldoRubro == null)
                            {
                                lSaldoRubro = new SaldosContablesImportes();
                            }
                            lSaldoRubro.NombreRubro = lSaldosContables.NombreRubro;
                            lSaldoRubro.MonedaRubro = lSaldosContables.MonedaRubro;
                            lSaldoRubro.NombreCodigo = lSaldosContables.NombreCodigo;
                            lSaldoRubro.FechaUltimoMovimiento = lSaldosContables.FechaUltimoMovimiento;
                            lSaldoRubro.AjusteDebe = lSaldosContables.AjusteDebe;
                            lSaldoRubro.AjusteHaber = lSaldosContables.AjusteHaber;

                            // Leaves from GetBaseExpandida carry Signo 1, except those of a negated
                            // first term, which are subtracted here.
                            if (rubro.Signo == 1)
                            {
                                lSaldoRubro = Utils.Util.OperarSaldosContImportes(lSaldoRubro, lSaldosContables, "+");
                            }
                            // este if seria para rubros hoja con signo negativo
                            else
                            {
                                lSaldoRubro = Utils.Util.OperarSaldosContImportes(lSaldoRubro, lSaldosContables, "-");
                            }
                        }
                    }
                }
                else
                {
                    // Single-rubro month path: the first expanded leaf is read in whole months,
                    // and with pAl_dia the result is trimmed to the exact days afterwards.
                    lSaldosContables = GetEvolucionSaldosContables_Mes(pAl_dia, lBaseExpandida.Rubros.FirstOrDefault(), pCodigo, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, lAnalizarApertura, pPkList, pSoyEvolucion);
                    // Artificio para poder sacar el saldoInicial y saldoFinal al día
                    if (pAl_dia)
                    {
                        if (lSaldosContables == null)
                        {
                            lSaldosContables = new SaldosContablesImportes();
                            DatosEntidades lDatosEntidades2 = new DatosEntidades(pConnectionClass.TipoBaseDatos);
                            lSaldosContables.NombreRubro = lDatosEntidades2.DatoRubro(pBaseSigno.Rubro, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                            lSaldosContables.MonedaRubro = lDatosEntidades2.DatoRubro(pBaseSigno.Rubro, "moneda", pConnectionClass, pDatosLlamada).ResponseValue;
                            if (!String.IsNullOrEmpty(pCodigo))
                            {
                                lSaldosContables.NombreCodigo = lDatosEntidades2.DatoCodigo(pCodigo, "nombre", pConnectionClass, pDatosLlamada).ResponseValue;
                            }
                        }
                        // The loop body runs at most once, and not at all when the expansion
                        // produced no rubros.
                        foreach (RubrosSigno rubro in lBaseExpandida.Rubros.Take(1))
                        {
                            GetEvolucionSaldosContables_AlDia(ref lSaldosContables, true, lBaseExpandida.Rubros.FirstOrDefault(), pCodigo, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, pPkList, pSoyEvolucion);
                        }
                    }
                    lSaldoRubro = lSaldosContables;
                }
            }
            else
            {
                // Group path: each code returned for the group is combined with each leaf, always
                // with '+', so leaf signs are not applied here. The expansion's overall sign is
                // still applied below.
                if (string.IsNullOrEmpty(pCodigo))
                    throw new Exception("No se ingresó código del grupo");

                foreach (string lCodigo in dalSaldos.ObtenerCodigosGrupo(pCodigo, pConnectionClass))
                {
                    foreach (RubrosSigno r in lBaseExpandida.Rubros)
                    {
                        lSaldosContables = GetEvolucionSaldosContables_RubroHoja(pAl_dia, r, lCodigo, pVista, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, lAnalizarApertura, pPkList, pSoyEvolucion);
                        if (lSaldosContables != null)
                        {
                            if (lSaldoRubro == null)
                            {
                                lSaldoRubro = new SaldosContablesImportes();
                            }
                            lSaldoRubro.NombreRubro = lSaldosContables.NombreRubro;
                            lSaldoRubro.MonedaRubro = lSaldosContables.MonedaRubro;
                            lSaldoRubro.NombreCodigo = lSaldosContables.NombreCodigo;
                            lSaldoRubro.FechaUltimoMovimiento = lSaldosContables.FechaUltimoMovimiento;
                            lSaldoRubro.AjusteDebe = lSaldosContables.AjusteDebe;
                            lSaldoRubro.AjusteHaber = lSaldosContables.AjusteHaber;
                            lSaldoRubro = Utils.Util.OperarSaldosContImportes(lSaldoRubro, lSaldosContables, "+");
                        }
                    }
                }
            }

            if (lSaldoRubro != null)
            {
                // The expansion's sign multiplies the combined figures and is stored as text in
                // SignoRubro. EvolucionSaldo and GetEstadoCuenta turn that text back into a number
                // with Convert.ToInt32. Rounding happens after the sign is applied.
                lSaldoRubro = Utils.Util.OperarSaldosFyI(lSaldoRubro, lBaseExpandida.Signo, "*");
                lSaldoRubro.SignoRubro = lBaseExpandida.Signo.ToString();

                Redondear(ref lSaldoRubro);
            }
            else
            {
                lSaldoRubro = new SaldosContablesImportes();
            }

            return lSaldoRubro;

        }

        #endregion GetEvolucionSaldosContables (los nombres de los métodos y algunos parámetros pueden ser engañosos, no tomarlos al pie de la letra. ej punteroRubro es punteroRubroCodigo)




        //Computa saldo de cuenta desde la fecha inicial
        private SaldosContablesImportes GetEvolucionSaldosRubrosHijosAlDiaDesde_Hasta(string pRubro, string pCodigo, bool pEsGrupo, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // Computes partial-month positions for every leaf of pRubro. A from date inside its
            // month adds a PosicionAlDia span from the first of the month to that date into the
            // before totals. A to date before month end adds a span from that date to month end
            // into the after totals. Each balance is credits minus debits of its totals; debits
            // and credits add both; a null date skips its side.
            FormulaCalculada lBase = GetBaseExpandida(pRubro, pConnectionClass, pDatosLlamada);

            SaldosContablesImportes lSaldoRubro = new SaldosContablesImportes();
            SaldosContablesImportes lSaldosContables = new SaldosContablesImportes();
            SaldosContablesImportes lRubroAnterior = new SaldosContablesImportes();
            SaldosContablesImportes lRubroFinal = new SaldosContablesImportes();

            foreach (RubrosSigno rubro in lBase.Rubros)
            {
                if (pFechaDesde != null)
                {
                    if (DateTime.Compare((DateTime)pFechaDesde, new DateTime(((DateTime)pFechaDesde).Year, ((DateTime)pFechaDesde).Month, 1)) != 0)
                    {
                        lSaldosContables = dalSaldos.PosicionAlDia(rubro, pCodigo, pEsGrupo, new DateTime(((DateTime)pFechaDesde).Year, ((DateTime)pFechaDesde).Month, 1), (DateTime)pFechaDesde,
                                  pConnectionClass, pDatosLlamada);
                        lRubroAnterior = Utils.Util.OperarSaldosContImportes(lRubroAnterior, lSaldosContables, "+");
                    }
                }
                if (pFechaHasta != null)
                {
                    if (DateTime.Compare((DateTime)pFechaHasta, new DateTime(((DateTime)pFechaHasta).Year, ((DateTime)pFechaHasta).Month, DateTime.DaysInMonth(((DateTime)pFechaHasta).Year, ((DateTime)pFechaHasta).Month))) != 0)
                    {
                        lSaldosContables = dalSaldos.PosicionAlDia(rubro, pCodigo, pEsGrupo, (DateTime)pFechaHasta, new DateTime(((DateTime)pFechaHasta).Year, ((DateTime)pFechaHasta).Month, DateTime.DaysInMonth(((DateTime)pFechaHasta).Year, ((DateTime)pFechaHasta).Month)),
                                   pConnectionClass, pDatosLlamada);
                        lRubroFinal = Utils.Util.OperarSaldosContImportes(lRubroFinal, lSaldosContables, "+");
                    }
                }
            }
            lSaldoRubro.SaldoInicial = Utils.Util.OperarImportes(lRubroAnterior.Creditos, lRubroAnterior.Debitos, "-");
            lSaldoRubro.SaldoFinal = Utils.Util.OperarImportes(lRubroFinal.Creditos, lRubroFinal.Debitos, "-");
            lSaldoRubro.Debitos = Utils.Util.OperarImportes(lRubroAnterior.Debitos, lRubroFinal.Debitos, "+");
            lSaldoRubro.Creditos = Utils.Util.OperarImportes(lRubroAnterior.Creditos, lRubroFinal.Creditos, "+");
            return lSaldoRubro;
        }

        /// <summary>
        /// Thin wrapper that selects the credit figure in EvolucionSaldo; GetDebito below does the
        /// same for debits.
        /// </summary>
        public Importes GetCredito(bool pAl_dia, string pBase, string pCodigo, bool pEsGrupo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref DateTime pUltimaFecha, bool pSoyEvolucion, string pContabilidad)
        {
            return EvolucionSaldo(pAl_dia, (int)Credito_DebitoEvolucion.Credito, pBase, pCodigo, pEsGrupo, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, ref pUltimaFecha, pSoyEvolucion, pContabilidad);
        }

        public Importes GetDebito(bool pAl_dia, string pBase, string pCodigo, bool pEsGrupo, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref DateTime pUltimaFecha, bool pSoyEvolucion, string pContabilidad)
        {
            return EvolucionSaldo(pAl_dia, (int)Credito_DebitoEvolucion.Debito, pBase, pCodigo, pEsGrupo, pFechaDesde, pFechaHasta, pConnectionClass, pDatosLlamada, ref pUltimaFecha, pSoyEvolucion, pContabilidad);
        }

        public List<SaldosContablesImportes> GetPosicionRubros(bool pAl_dia, string pBase, string pCodigo, bool pEsGrupo, DateTime? pFechaDesde, DateTime? pFechaHasta, bool pMostrarConSaldoCero,
                    ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, DateTime? pFechaTipoCambio, string pContabilidad)
        {
            // Null dates default to DateTime.MinValue and today and are passed unchanged to every
            // leaf's calculation.
            DateTime lFechaDesde = DateTime.MinValue;
            DateTime lFechaHasta = System.DateTime.Today;

            if (pFechaDesde != null)
                lFechaDesde = (DateTime)pFechaDesde;
            if (pFechaHasta != null)
                lFechaHasta = (DateTime)pFechaHasta;

            List<SaldosContablesImportes> lResultados = new List<SaldosContablesImportes>();
            SaldosContablesImportes lSaldosContables = new SaldosContablesImportes();

            if (String.IsNullOrEmpty(pBase))
                throw new Exception("No se puede cacular saldo de una Base nula");
            // Each leaf of pBase is evaluated on its own, with apertura analysis off and
            // pSoyEvolucion set, giving one row per rubro in the expansion's sorted order.
            foreach (RubrosSigno lBaseSigno in GetBaseExpandida(pBase, pConnectionClass, pDatosLlamada).Rubros)
            {
                lSaldosContables = GetEvolucion_SaldosContImportes(pAl_dia, lBaseSigno, pCodigo, pEsGrupo, "", lFechaDesde, lFechaHasta, pConnectionClass, pDatosLlamada, false, null, true, pContabilidad);
                if (lSaldosContables != null)
                {
                    lSaldosContables.Rubro = lBaseSigno.Rubro;
                    lSaldosContables.Codigo = pCodigo;
                    // The zero filter runs before any exchange-rate conversion, and adjustments
                    // are not part of the zero test.
                    if (pMostrarConSaldoCero || (!pMostrarConSaldoCero && !SaldosContablesCero(lSaldosContables)))
                    {
                        lResultados.Add(lSaldosContables);
                    }
                    // The conversion still reaches rows already added, because the list holds the
                    // same object. Each MN figure becomes MR × the first rate found: MR 100 at
                    // rate 40 gives MN 4000. The adjustments keep their MN values, and when no
                    // rate is found MN stays as computed.
                    if (pFechaTipoCambio != null)
                    {
                        DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);

                        DatoTipoCambio item = lDatosEntidades.GetTipoCambio(lSaldosContables.MonedaRubro, pFechaTipoCambio, false, pConnectionClass).FirstOrDefault();
                        if (item != null)
                        {
                            lSaldosContables.SaldoFinal.ImporteMN = lSaldosContables.SaldoFinal.ImporteMR * item.TipoCambio;
                            lSaldosContables.SaldoInicial.ImporteMN = lSaldosContables.SaldoInicial.ImporteMR * item.TipoCambio;
                            lSaldosContables.Creditos.ImporteMN = lSaldosContables.Creditos.ImporteMR * item.TipoCambio;
                            lSaldosContables.Debitos.ImporteMN = lSaldosContables.Debitos.ImporteMR * item.TipoCambio;
                        }
                    }
                }
            }
            return lResultados;
        }

        #region estadisticas
        // Devuelve el saldo de un análisis en un mes determinado
        public double GetEstadistica_SaldoMes(string pAnalisis, string pContabilidad, string pOrden, string pParametro1, string pParametro2, string pParametro3, string pParametro4, DateTime pFecha, bool pInicial, ConnectionClass pConnectionClass, ref DateTime pUltimaFecha, DatosLlamada pDatoLlamada)
        {
            //No existe función legacy que haga este cálculo
            return -1;
        }

        // Devuelve el Crédito o el Débito entre dos fechas de un análisis
        public double GetEstadistica_Evolucion(string pAnalisis, string pContabilidad, string pOrden, string pParametro1, string pParametro2, string pParametro3, string pParametro4, DateTime pFechaDesde, DateTime pFechaHasta, ConnectionClass pConnectionClass, DatosLlamada pDatoLlamada)
        {
            // Sums the month evolution of every pointer found for the analysis, order and four
            // parameters. It then returns one currency: MN, TR, or MR for anything else.
            // ContabilidadFromString normalizes the text before these substring tests. An analysis
            // with no pointers returns 0.
            List<string> lTipoParametros = new List<string>();
            lTipoParametros = dalSaldos.GetLargosAnalisis_Estad(pAnalisis, pOrden, pConnectionClass, pDatoLlamada).Item1;
            List<int> lPunteros = ObtenerPunteroEstadistica(pAnalisis, pOrden, pParametro1, pParametro2, pParametro3, pParametro4, lTipoParametros, pConnectionClass, pDatoLlamada);

            pContabilidad = Utils.UtilStr.ContabilidadFromString(pContabilidad, 2);
            Importes lSaldoRetorno = new Importes();
            DateTime lUltimaFechaStk = DateTime.MinValue;
            foreach (int lPunteroStk in lPunteros)
            {
                lSaldoRetorno = Utils.Util.OperarImportes(lSaldoRetorno, dalSaldos.EvolucionSaldoMes(0, lPunteroStk, pFechaDesde, pFechaHasta, pConnectionClass, 2, ref lUltimaFechaStk, pDatoLlamada.Empresa, pDatoLlamada.EsLocalLlamada, true), "+");
            }
            if (lPunteros.Count() == 0) // si no tiene puntero no existe el análisis
            {
                return 0;
            }


            if (pContabilidad.Contains("MN"))
            {
                return lSaldoRetorno.ImporteMN;
            }
            else if (pContabilidad.Contains("TR"))
            {
                return lSaldoRetorno.ImporteTR;
            }
            else
            {
                //aplica para CT, ME o MR
                return lSaldoRetorno.ImporteMR;
            }

        }

        /// <summary>
        /// Adds the credit or debit figure of every pointer, as chosen by pCredito, in the
        /// normalized contabilidad; no pointers give 0.
        /// </summary>
        public double GetEstadistica_CreditoDebito(string pAnalisis, string pContabilidad, string pOrden, string pParametro1, string pParametro2, string pParametro3, string pParametro4, DateTime pFechaDesde, DateTime pFechaHasta, bool pCredito, ConnectionClass pConnectionClass, DatosLlamada pDatoLlamada)
        {
            List<string> lTipoParametros = new List<string>();
            lTipoParametros = dalSaldos.GetLargosAnalisis_Estad(pAnalisis, pOrden, pConnectionClass, pDatoLlamada).Item1;

            List<int> lPunteros = ObtenerPunteroEstadistica(pAnalisis, pOrden, pParametro1, pParametro2, pParametro3, pParametro4, lTipoParametros, pConnectionClass, pDatoLlamada);
            pContabilidad = Utils.UtilStr.ContabilidadFromString(pContabilidad, 2);
            double lRetorno = 0;
            foreach (int lPunteroStk in lPunteros)
            {
                lRetorno = lRetorno + dalSaldos.Credito_DebitoMes(pCredito, lPunteroStk, pFechaDesde, pFechaHasta, pContabilidad, pConnectionClass, 2);
            }
            return lRetorno;
        }

        /// <summary>
        /// Resolves the pointers for an analysis and order, with the four parameters keyed 1 to 4.
        /// GetPunteroStk reports permission through the ref flag, and a denial becomes a
        /// PermisoException naming the user and the analysis.
        /// </summary>
        private List<int> ObtenerPunteroEstadistica(string pAnalisis, string pOrden, string pParametro1, string pParametro2, string pParametro3, string pParametro4, List<string> pTipoParametros, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            Dictionary<int, string> lParametros = AgregarParametrosEnLista(pParametro1, pParametro2, pParametro3, pParametro4);

            bool lTienePermiso = true;
            List<int> lPunteros = dalSaldos.GetPunteroStk(pTipoParametros, lParametros, pAnalisis, pOrden, pConnectionClass, pDatosLlamada, ref lTienePermiso);

            if (!lTienePermiso)
                throw new Utils.PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pAnalisis);
            return lPunteros;
        }

        // Este método llena el diccionario con los cuatro parámetros, indexados por su posición
        private Dictionary<int, string> AgregarParametrosEnLista(string pParametro1, string pParametro2, string pParametro3, string pParametro4)
        {
            return new Dictionary<int, string>
            {
                { 1, pParametro1 },
                { 2, pParametro2 },
                { 3, pParametro3 },
                { 4, pParametro4 }
            };
        }

        // Devuelve la evolución de un análisis entre dos fechas y el signo de la base del análisis
        public Tuple<SaldosContablesImportes, double> GetEvolucionEstadistica(string pAnalisis, string pContabilidad, string pOrden, string pParametro1, string pParametro2, string pParametro3, string pParametro4, DateTime? pFechaDesde, DateTime? pFechaHasta, ConnectionClass pConnectionClass, ref DateTime pUltimaFecha, DatosLlamada pDatoLlamada, bool pSoyEvolucion)
        {
            // Adds up the month evolution of every non-zero pointer of an analysis. Item2 of the
            // DAL's analysis data is a base formula whose expansion supplies the sign. When that
            // sign is -1, each pointer's figures are negated before being added, and -1 is
            // returned with the total. That happens only if at least one non-zero pointer was
            // read; otherwise 1 is returned.
            List<string> lTipoParametros = new List<string>();
            Tuple<List<string>, string> lLargosAnalisis = dalSaldos.GetLargosAnalisis_Estad(pAnalisis, pOrden, pConnectionClass, pDatoLlamada);
            lTipoParametros = lLargosAnalisis.Item1;
            List<int> lPunteros = ObtenerPunteroEstadistica(pAnalisis, pOrden, pParametro1, pParametro2, pParametro3, pParametro4, lTipoParametros, pConnectionClass, pDatoLlamada);

            string lContabilidadOriginal = pContabilidad;
            pContabilidad = Utils.UtilStr.ContabilidadFromString(pContabilidad, 2);
            SaldosContablesImportes lSaldoRetorno = new SaldosContablesImportes();
            double lSigno = 1;
            ListaDePrecio lListaDePrecio = new ListaDePrecio(pConnectionClass.TipoBaseDatos);
            int lPosicionArticulo = -1;
            double lFactorConversion = 1;
            FormulaCalculada lBaseExpandida;

            // si la contabilidad trae una unidad luego de ':' y el análisis tiene artículo, se convierten los importes a esa unidad
            if (lContabilidadOriginal.Contains(":") && lTipoParametros.Contains("AR"))
            {
                // The unit is the second ':'-separated segment, so for X:Y it is Y.
                string lUnidad = lContabilidadOriginal.Split(new char[] { ':' })[1];
                lPosicionArticulo = lTipoParametros.IndexOf("AR");
                string lArticulo = "";
                // The article is the parameter at the position of AR in the analysis types: 0 maps
                // to pParametro1, 1 to pParametro2, 2 to pParametro3, and any later position to
                // pParametro4.
                if (lPosicionArticulo == 0)
                {
                    lArticulo = pParametro1;
                }
                else if (lPosicionArticulo == 1)
                {
                    lArticulo = pParametro2;
                }
                else if (lPosicionArticulo == 2)
                {
                    lArticulo = pParametro3;
                }
                else
                {
                    lArticulo = pParametro4;
                }
                lFactorConversion = lListaDePrecio.GetFactorConversionUnidad(lArticulo, lUnidad, pConnectionClass, pDatoLlamada);
            }

            lBaseExpandida = GetBaseExpandida(lLargosAnalisis.Item2, pConnectionClass, pDatoLlamada);
            foreach (int lPuntero in lPunteros)
            {
                if (lPuntero != 0)
                {
                    SaldosContablesImportes lSaldos = dalSaldos.EvolucionSaldosContablesMes_puntero(lPuntero, pFechaDesde, pFechaHasta, pConnectionClass, 2, pDatoLlamada.Empresa, pDatoLlamada.EsLocalLlamada, pSoyEvolucion);
                    // Only ImporteMR is divided by the unit factor; MN and TR are left as read.
                    // Example: a factor of 12 turns an MR credit of 240 into 20. Without a unit
                    // the factor stays 1 and nothing changes.
                    lSaldos.AjusteDebe.ImporteMR = lSaldos.AjusteDebe.ImporteMR / lFactorConversion;
                    lSaldos.AjusteHaber.ImporteMR = lSaldos.AjusteHaber.ImporteMR / lFactorConversion;
                    lSaldos.Creditos.ImporteMR = lSaldos.Creditos.ImporteMR / lFactorConversion;
                    lSaldos.Debitos.ImporteMR = lSaldos.Debitos.ImporteMR / lFactorConversion;
                    lSaldos.SaldoFinal.ImporteMR = lSaldos.SaldoFinal.ImporteMR / lFactorConversion;
                    lSaldos.SaldoInicial.ImporteMR = lSaldos.SaldoInicial.ImporteMR / lFactorConversion;
                    // The negation is applied per pointer, before the accumulation, so the
                    // returned total is already signed.
                    if (lBaseExpandida.Signo == -1)
                    {
                        lSigno = -1;
                        Utils.Util.SaldosContImportesNegativo(lSaldos);
                    }
                    lSaldoRetorno = Utils.Util.OperarSaldosContImportes(lSaldoRetorno, lSaldos, "+");
                }
            }
            return new Tuple<SaldosContablesImportes, double>(lSaldoRetorno, lSigno);
        }
        #endregion estadisticas


        // estaCta IMPORTE
        public EstaCta GetEstaCta(string Base, string Codigo, DateTime Desde, DateTime Hasta, int Moneda, bool AgruparMovimientos, 
            DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            // Maps the Moneda code to an amount column name: 0 to impmn, 1 to imptr and 2 to
            // impme; any other value leaves an empty name for the DAL. A base is expanded to its
            // leaf rubro names, while a plain rubro is passed as a one-item list.
            EstaCta lEstaCta = new EstaCta();

            string lTrimoneda = "";
            switch (Moneda)
            {
                case 0:
                    lTrimoneda = "impmn";
                    break;
                case 2:
                    lTrimoneda = "impme";
                    break;
                case 1:
                    lTrimoneda = "imptr";
                    break;
            }


            List<String> lRubros;
            if (EsBase(Base))
            {
                lRubros = GetBaseExpandida(Base, pConnectionClass, pDatosLlamada).Rubros.Select(x => x.Rubro).ToList();
            }
            else
            {
                lRubros = new List<string>();
                lRubros.Add(Base);
            }
            return dalSaldos.GetEstaCta(Base, lRubros, Codigo, Desde, Hasta, lTrimoneda, AgruparMovimientos, 
                       pConnectionClass);
        }

        //Estado de cuenta
        public List<EstadoCuenta> GetEstadoCuenta(string pBase, string pCodigo, bool EsGrupo, DateTime? pDesde, DateTime? pHasta, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass, string pContabilidad)
        {
            //1- Busco todos los rubros de la base
            DatosEntidades lDatosEntidades = new DatosEntidades(pConnectionClass.TipoBaseDatos);
            // Builds one EstadoCuenta for each run of consecutive rows that share a rubro, so the
            // query rows need to arrive grouped by rubro; a rubro that appears again later starts
            // a new entry.
            List<String> lRubros;
            lRubros = GetBaseExpandida(pBase, pConnectionClass, pDatosLlamada).Rubros.Select(x => x.Rubro).ToList();

            List<EstadoCuenta> lEstadoCuentas = new List<EstadoCuenta>();

            List<EstadoCtaMovimiento> lEstadoCtaMovimientos = new List<EstadoCtaMovimiento>();

            using OdbcCommand lOdbcCommand = new OdbcCommand();
            lOdbcCommand.Connection = pConnectionClass.OdbcConn;

            // The query text covers all leaf rubros of pBase at once. GetQueryRubroBase also
            // receives the command and the connection.
            lOdbcCommand.CommandText = dalSaldos.GetQueryRubroBase(lRubros, pCodigo, EsGrupo, pDesde, pHasta, "", lOdbcCommand, pConnectionClass.OdbcConn);
            using OdbcDataReader lOdbcDataReader = lOdbcCommand.ExecuteReader();

            string lRubroCC = "";

            // One RubrosSigno is reused for every row, and only its Rubro changes;
            // GetEvolucion_SaldosContImportes reads nothing else from it.
            RubrosSigno lRubroSigno = new RubrosSigno();
            lRubroSigno.Signo = 1;

            EstadoCuenta lEstadoCtaAEnviar = null;
            Importes lTotalMovimientos = new Importes();
            bool lEsLaMoneda = false;

            while (lOdbcDataReader.Read())
            {
                lRubroSigno.Rubro = lOdbcDataReader["rubro"].ToString().Trim();

                // si es un rubro distinto al anterior
                if (!String.Equals(lRubroSigno.Rubro, lRubroCC))
                {
                    // A change of rubro flushes the previous entry with the movements collected so
                    // far, then starts new lists and totals.
                    if (lEstadoCtaAEnviar != null)
                    {
                        lEstadoCtaAEnviar.Movimientos = lEstadoCtaMovimientos.ToArray();
                        lEstadoCuentas.Add(lEstadoCtaAEnviar);
                    }
                    lEstadoCtaAEnviar = new EstadoCuenta();
                    lEstadoCtaMovimientos = new List<EstadoCtaMovimiento>();
                    lTotalMovimientos = new Importes();

                    lEstadoCtaAEnviar.Codigo = lOdbcDataReader["codigo"].ToString().Trim();
                    lEstadoCtaAEnviar.Rubro = lRubroSigno.Rubro;
                    lEstadoCtaAEnviar.SaldoInicial = new Importes();

                    #region Obtengo el saldo inicial
                    // Missing dates are filled in on the parameters themselves, so every later
                    // rubro in the loop sees MinValue and MaxValue.Date instead of null.
                    if (pDesde == null)
                    {
                        pDesde = DateTime.MinValue;
                    }
                    if (pHasta == null)
                    {
                        pHasta = DateTime.MaxValue.Date;
                    }
                    // The opening and closing balances come from the full calculation for this
                    // rubro with day trimming on, using the caller's pCodigo and EsGrupo rather
                    // than the row's codigo. Both are multiplied by SignoRubro, so a sign of -1
                    // applied inside that calculation is cancelled again here.
                    SaldosContablesImportes lSaldos = GetEvolucion_SaldosContImportes(true, lRubroSigno, pCodigo, EsGrupo, "", (DateTime)pDesde, (DateTime)pHasta, pConnectionClass, pDatosLlamada, null, null, true, pContabilidad);
                    lEstadoCtaAEnviar.SaldoInicial = Utils.Util.OperarImportes(lSaldos.SaldoInicial, Convert.ToInt32(lSaldos.SignoRubro), "*");
                    lEstadoCtaAEnviar.SaldoFinal = Utils.Util.OperarImportes(lSaldos.SaldoFinal, Convert.ToInt32(lSaldos.SignoRubro), "*");
                    lEstadoCtaAEnviar.SignoRubro = lSaldos.SignoRubro;
                    lEstadoCtaAEnviar.MonedaRubro = lSaldos.MonedaRubro;
                    lEstadoCtaAEnviar.NombreRubro = lSaldos.NombreRubro;
                    lEstadoCtaAEnviar.NombreCodigo = lSaldos.NombreCodigo;

                    string lMoneda = lDatosEntidades.DatoParamSistema("monesis", pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada).ResponseValue;

                    lEsLaMoneda = false;

                    if (String.Equals(lEstadoCtaAEnviar.MonedaRubro.Trim(), lMoneda.Trim()))
                    {
                        lEsLaMoneda = true;
                    }
                    #endregion
                    lRubroCC = lRubroSigno.Rubro;
                }


                #region Arma los Estados de cuenta
                EstadoCtaMovimiento lEstadoCtaMovimiento = new EstadoCtaMovimiento();

                lEstadoCtaMovimiento.Asiento = new Asiento();
                if (!(lOdbcDataReader["fecha"] is DBNull))
                    lEstadoCtaMovimiento.Asiento.Fecha = (DateTime)lOdbcDataReader["fecha"];
                lEstadoCtaMovimiento.Asiento.Lote = lOdbcDataReader["lote"].ToString().Trim();
                lEstadoCtaMovimiento.Asiento.Numero = Convert.ToDouble(lOdbcDataReader["asiento"].ToString().Trim());

                lEstadoCtaMovimiento.Transaccion = new Transaccion();
                if (!(lOdbcDataReader["facFecha"] is DBNull))
                    lEstadoCtaMovimiento.Transaccion.Fecha = (DateTime)lOdbcDataReader["facFecha"];
                lEstadoCtaMovimiento.Transaccion.Numero = lOdbcDataReader["facNum"].ToString().Trim();
                lEstadoCtaMovimiento.Transaccion.TipoDoc = lOdbcDataReader["facTipoDoc"].ToString().Trim();

                lEstadoCtaMovimiento.Importe = new Importes();

                lEstadoCtaMovimiento.Importe.ImporteMN = Convert.ToDouble(lOdbcDataReader["impmn"].ToString().Trim());

                // When the rubro's currency equals the system currency monesis, the MR amount is
                // read from the impmn column instead of impme.
                if (lEsLaMoneda)
                {
                    lEstadoCtaMovimiento.Importe.ImporteMR = Convert.ToDouble(lOdbcDataReader["impmn"].ToString().Trim());
                }
                else
                {
                    lEstadoCtaMovimiento.Importe.ImporteMR = Convert.ToDouble(lOdbcDataReader["impme"].ToString().Trim());
                }
                lEstadoCtaMovimiento.Importe.ImporteTR = Convert.ToDouble(lOdbcDataReader["imptr"].ToString().Trim());

                lEstadoCtaMovimiento.DbCr = lOdbcDataReader["DbCr"].ToString().Trim();
                lEstadoCtaMovimiento.Documento = Convert.ToDouble(lOdbcDataReader["documento"].ToString().Trim());
                if (!(lOdbcDataReader["fvalor"] is DBNull))
                    lEstadoCtaMovimiento.FechaV = (DateTime)lOdbcDataReader["fvalor"];
                lEstadoCtaMovimiento.Referencia = lOdbcDataReader["refe"].ToString().Trim();
                lEstadoCtaMovimiento.Rubro = lOdbcDataReader["rubro"].ToString().Trim();

                lTotalMovimientos = Utils.Util.OperarImportes(lTotalMovimientos, lEstadoCtaMovimiento.Importe, "+");

                lEstadoCtaMovimientos.Add(lEstadoCtaMovimiento);
                #endregion

            }


            #region Libera Recursos

            lOdbcDataReader.Dispose();
            lOdbcCommand.Dispose();

            // The last rubro's entry is flushed here, because the loop only flushes when the rubro
            // changes; with no rows the result is an empty list.
            if (lEstadoCtaAEnviar != null)
            {
                lEstadoCtaAEnviar.Movimientos = lEstadoCtaMovimientos.ToArray();
                lEstadoCuentas.Add(lEstadoCtaAEnviar);
            }
            #endregion

            return lEstadoCuentas;

        }

        /// <summary>
        /// Checks read permission through the validation component. With no code it checks PLACUE
        /// on the base; with a code it checks RUBRO/CODIGO on the base and code joined without a
        /// separator, so base R and code C are checked as RC. A denial throws, and success returns
        /// true, which the callers shown here ignore.
        /// </summary>
        private bool PermisosRubroCodigo(string pBase, string pCodigo,
            DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        { // pBase = codigoConSigno
            if (String.IsNullOrEmpty(pCodigo))
            {
                if (!gComponenteValidacion.ValidarPermisoDato(pDatosLlamada, "PLACUE", "Consulta", pBase, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                    throw new Exception("No se tiene permiso sobre: " + pBase);
            }
            else
            {
                if (!gComponenteValidacion.ValidarPermisoDato(pDatosLlamada, "RUBRO/CODIGO", "Consulta", pBase + pCodigo, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                    throw new Exception("No se tiene permiso sobre: " + pBase + ", " + pCodigo);
            }
            return true;
        }

        /// <summary>
        /// Se encarga de obtener los grupos Economicos del código desde la base de datos.
        /// </summary>
        /// <param name="pCodigo"> Código del cuál se quiere obtener los grupos.</param>
        /// <returns> Una lista de códigos que son contenidos por el grupo </returns>
        public List<string> ObtenerGruposCodigo(string pCodigo, ConnectionClass pConnectionClass)
        {
            // Rejects a null or empty code before handing the group lookup to the DAL.
            if (string.IsNullOrEmpty(pCodigo))
            {
                throw new Exception("No se puede obtener los grupos económicos de un código null o vacío ");
            }

            return dalSaldos.ObtenerGruposCodigo(pCodigo, pConnectionClass);
        }

        #endregion saldos

    }
}
