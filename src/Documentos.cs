/*
 * Expands a base or account code into a signed list of chart-of-accounts accounts, then uses that
 * list to query inventory, assigned payments and document account codes through DALDocumentos.
 * Documentos loads the account, base and chapter lists once and hands them to a fresh ExpandirBase
 * for each expansion. ObtenerSuma checks data permission on the top-level terms, and ObtenerMarcas
 * walks the terms: bases recurse through GetFormulaDeBase, while plain accounts are marked by
 * prefix. The result is a mark array parallel to the account list, which ObtenerSuma turns into
 * account and sign pairs.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using ConnectionUtils;

using Utils;

using DALDataObjectEspecificos;

using SevenDatos;

using PSIGContracts;

using DALDataObject;


namespace DotNet
{
    public class Documentos : TablasDotNet
    {
        /// <summary>
        /// These lists are fetched on the first expansion and kept for this object's lifetime.
        /// Later calls reuse them even when they pass another connection or company.
        /// </summary>
        private List<RubroClass> gRubros = null;

        private List<BaseClass> gBases = null;

        private List<CapituloClass> gCapitulos = null;

        private DALSaldosContables gDalSaldos = null;

        private DALDocumentos gDalDocumentos = null;

        public Documentos(string p_connectionString, TipoBD pTipoBD)
          : base(p_connectionString)
        {
            this._AliasTabla = "";
            gDalSaldos = new DALSaldosContables(pTipoBD);
            gDalDocumentos = new DALDocumentos();
        }

        private FormulaCalculada GetBaseExpandida(String Base_Rubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            if (gRubros == null)
            {
                gRubros = gDalSaldos.GetRubros(pConnectionClass, pDatosLlamada);
            }
            if (gBases == null)
            {
                gBases = gDalSaldos.GetBases(pConnectionClass,pDatosLlamada);
            }

            if (gCapitulos == null)
            {
                gCapitulos = gDalSaldos.GetCapitulos(pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
            }

            // A new expander is created per call, so its formula cache does not carry over between
            // expansions.
            ExpandirBase espandirBase = new ExpandirBase
            {
                Rubros = gRubros,
                Bases = gBases,
                Capitulos = gCapitulos
            };

            FormulaCalculada f = espandirBase.ObtenerSuma(Base_Rubro, pDatosLlamada, pConnectionClass);

            // Sorted by account code, so the callers below query accounts in code order rather
            // than in the order of the account list.
            f.Rubros = f.Rubros.OrderBy(s => s.Rubro).ToArray();
            return f;
        }

        public List<Inventario> GetInventario(string pBase, string pCodigo, bool EsGrupo, DateTime pFecha, bool pMostrarCancelados, bool pSoloMonedaRubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            var listaInventario = new List<Inventario>();

            var baseEspandida = this.GetBaseExpandida(pBase, pConnectionClass, pDatosLlamada);
            foreach (RubrosSigno rubro in baseEspandida.Rubros)
            {
                // Each account is queried with the formula's overall sign, not with the account's
                // own sign from the expansion.
                var listaRubroInventario = this.gDalDocumentos.GetInventario(rubro.Rubro, baseEspandida.Signo, pCodigo, EsGrupo, pFecha, pMostrarCancelados,pSoloMonedaRubro, pConnectionClass, pDatosLlamada);

                // Union keeps a single copy of items that compare equal under Inventario's
                // equality, both across accounts and within one result.
                listaInventario = listaInventario.Union(listaRubroInventario).ToList();
            }
            return listaInventario;
        }


        /// <summary>
        /// Devuelve una lista de pagos asignados y a cuentas del documento pDocumento
        /// </summary>
        /// <param name="pRubro"></param>
        /// <param name="pCodigo"></param>
        /// <param name="pDocumento"></param>
        /// <param name="pFecha"></param>
        /// <param name="pConnectionClass"></param>
        /// <param name="pDatosLlamada"></param>
        public List<Pago> GetPagosAsignadosyACuentas(string pRubro, string pCodigo, long pDocumento, DateTime pFecha, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            var listaPagosAsignados = new List<Pago>();

            var baseEspandida = this.GetBaseExpandida(pRubro, pConnectionClass, pDatosLlamada);

            // Signs from the expansion are not used here. Every expanded account is queried and
            // the results are merged with Union, which drops repeats.
            foreach (RubrosSigno rubro in baseEspandida.Rubros)
            {
                var listaRubroPagosAsignados = this.gDalDocumentos.GetPagosAsignados_ACuentas(rubro.Rubro, pCodigo, pDocumento, pFecha, pConnectionClass);

                listaPagosAsignados = listaPagosAsignados.Union(listaRubroPagosAsignados).ToList();
            }

            return listaPagosAsignados;
        }

        /// <summary>
        /// Devuelve una lista de RubroCodigo de los imputados del documento pDocumento para la base pBase 
        /// </summary>
        /// <param name="pBase"></param>
        /// <param name="pDocumento"></param>
        /// <param name="pConnectionClass"></param>
        /// <param name="pDatosLlamada"></param>
        /// <returns></returns>
        public List<RubroCodigo> GetRubrosCodigosDocumentos(string pBase, long pDocumento, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // All expanded account codes go to the DAL in a single call rather than one query per
            // account.
            var baseEspandida = this.GetBaseExpandida(pBase, pConnectionClass, pDatosLlamada);
            List<string> variosRubros = new List<string>();
            foreach (RubrosSigno rubro in baseEspandida.Rubros)
            {
                variosRubros.Add(rubro.Rubro);                 
            }

            return this.gDalDocumentos.GetRubrosCodigosDocumentos(variosRubros, pDocumento, pConnectionClass);
        }
        /// <summary>
        /// Goes straight to the DAL without expanding pCodigo as a base.
        /// </summary>
        public List<string> GetRubroDocumentos(string pCodigo, long pDocumento, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            return this.gDalDocumentos.GetRubroDocumentos(pCodigo, pDocumento, pConnectionClass);
        }

    }

    public class FormulaCalculada
    {

        /// <summary>
        /// Account codes paired with their resolved +1 or -1 sign, one entry per included account.
        /// </summary>
        public RubrosSigno[] Rubros { get; set; }

        //  p_signo el signo del rubro sumat.  1 => '+', -1 => '-'
        public short Signo { get; set; }
    }

    public class MarcasSigno
    {
        /// <summary>
        /// True when the account at the same index in ExpandirBase.Rubros is included; slots no
        /// term touches stay null.
        /// </summary>
        public Boolean Rubro { get; set; }
        public short Signo { get; set; }
    }

    public class ExpandirBase
    {
        /// <summary>
        /// Results are keyed by the exact formula text. A hit returns the same object that was
        /// stored, so changes a caller makes to it appear on later hits.
        /// </summary>
        Dictionary<string, FormulaCalculada> BufferFormulas = new Dictionary<string, FormulaCalculada>();

        /// <summary>
        /// Mark arrays are indexed in this list's order, so the list must not change between
        /// ObtenerMarcas and the loop in ObtenerSuma.
        /// </summary>
        public List<RubroClass> Rubros { get; set; }

        public List<CapituloClass> Capitulos { get; set; }

        public List<BaseClass> Bases { get; set; }

        public FormulaCalculada ObtenerSuma(string p_formula, DatosLlamada pDatosLlamada, ConnectionClass pConnectionClass)
        {
            short Signo_Formula;

            List<RubrosSigno> lst = new List<RubrosSigno>();
            FormulaCalculada f = new FormulaCalculada();

            if (BufferFormulas.ContainsKey(p_formula))
            {
                return BufferFormulas[p_formula];
            }
            else
            {
                ComponenteValidacion componenteValidacion = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos);
                // The top-level call passes true, so permission is checked once on the formula's
                // own terms. Nested base formulas are not checked again.
                MarcasSigno[] Marcas = ObtenerMarcas(p_formula, out Signo_Formula, componenteValidacion, pDatosLlamada, true, pConnectionClass);

                // Slot i of Marcas is the same account as Rubros[i]. A refused permission leaves
                // every slot null, giving an empty Rubros array.
                for (int i = 0; i < Marcas.Length; i++)
                {
                    if (Marcas[i] != null && Marcas[i].Rubro == true)
                    {
                        RubrosSigno rs = new RubrosSigno();
                        rs.Rubro = Rubros[i].Rubro;
                        rs.Signo = Marcas[i].Signo;
                        lst.Add(rs);
                    }
                }

                f.Rubros = lst.ToArray();
                f.Signo = Signo_Formula;
                this.BufferFormulas.Add(p_formula, f);
                return f;

            }

        }


        // Encuentra el signo de un rubro de acuerdo al capítulo al que pertenece (por defecto Signo = 1)
        private short GetSignoDeRubro(string p_rubro)
        {
            // Default sign of 1, kept when no chapter matches the first character of the code. The
            // code must be non-empty, since p_rubro[0] is read; for example, a code 4105 takes
            // chapter 4's sign if that chapter exists.
            CapituloClass capitulo = new CapituloClass();

            capitulo.Signo = 1;

            if (Capitulos.Exists(c => c.Capitulo == p_rubro[0].ToString())) 
            {
                capitulo = Capitulos.FirstOrDefault(c => c.Capitulo == p_rubro[0].ToString());
            }

            return capitulo.Signo;
        }

        /// <summary>
        /// Devuelve la formula de la base p_base de acuerdo a los BaseClass
        /// que se encuentran en la lista Bases, pero si la base no existe o también es un rubro contable
        /// devuelve la suma de sus rubros hijos
        /// </summary>
        /// <param name="p_base"></param>
        /// <param name="pConnectionClass"></param>
        /// <param name="pDatosLlamada"></param>
        /// <returns></returns>
        public string GetFormulaDeBase(string p_base, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // The stored base is trimmed before comparing but p_base is not, so p_base must
            // already be trimmed to match.
            BaseClass base_clase = Bases.FirstOrDefault(a => a.Base.Trim() == p_base);

            BufferPSIG buffer = BufferPSIG.Instance(pDatosLlamada.EsLocalLlamada, true);

            var listaRubro = buffer.GetPlan_de_Cuenta(p_base, pConnectionClass, pDatosLlamada.Empresa);

            // Treated as an account when no base is defined for the code, or when the chart has
            // entries for it. Only a defined base without chart entries returns its stored
            // formula.
            if (base_clase == null || listaRubro.Count != 0) //Es un rubro contable           
            {
                try
                {                    
                    var plan_de_cuenta = buffer.GetPlan_de_Cuenta("", pConnectionClass, pDatosLlamada.Empresa);
                    // Every deeper code that starts with p_base counts, not just direct children.
                    // For base 41, the codes 411, 412 and 4121 all qualify, but 41 itself does
                    // not.
                    var rubrosHijos = plan_de_cuenta.Where(x => x.Rubro.Value.StartsWith(p_base) && x.Rubro.Value.Length > p_base.Length)
                        .ToList<DBClases.DBRubro>();

                    string funcion = "";
                    foreach (DBClases.DBRubro item in rubrosHijos)
                    {                        
                        // Pieces already in the sum are skipped. If opened account 412 yields
                        // 4121+4122, a later 4121 in the list is not added again, giving
                        // 411+4121+4122.
                        var rubrosProcesados = funcion.Split('+');

                        // An opened account (Apertura s) is expanded recursively, and its pieces
                        // are appended instead of the account code itself.
                        if (item.Apertura != null && item.Apertura.Value.TrimEnd().ToLower() == "s")
                            foreach (var fPartial in GetFormulaDeBase(item.Rubro.Value, pConnectionClass, pDatosLlamada).Split('+'))
                            {
                                if (!rubrosProcesados.Contains(fPartial))
                                    funcion = funcion + fPartial + "+";
                            }
                        else
                        {
                            if (!rubrosProcesados.Contains(item.Rubro.Value))
                                funcion = funcion + item.Rubro.Value + "+";
                        }
                    }
                    // The trailing plus sign is removed. An empty sum means there are no child
                    // accounts, and it is reported as the base not being found.
                    if (!String.IsNullOrEmpty(funcion))
                        funcion = funcion.Remove(funcion.Length -1);
                    else
                        throw new ExceptionDatoNoEncontrado(string.Format("No se encontró la base {0}",p_base));


                    return funcion;
                }
                catch(Exception e)
                {
                    // Any failure in this branch, including the not-found case above, is traced
                    // and rethrown as ExceptionDatoNoEncontrado with the same message, so callers
                    // see one exception type.
                    Util.Tracear("Traceo la excepción real pero mando un no se encontró la base: " + p_base, pDatosLlamada.EsLocalLlamada);
                    Util.Tracear(e, pDatosLlamada.EsLocalLlamada);
                    throw new ExceptionDatoNoEncontrado(string.Format("No se encontró la base {0}", p_base));
                }

            }
            else                            // Es una formula
            {
                return base_clase.Formula;
            }
        }

        /// <summary>
        /// Returns true when the call is not under login. Under login, every term is checked for
        /// the Consulta action on PLACUE without stopping at a refusal, and any one refusal makes
        /// the result false. An empty term list yields true.
        /// </summary>
        private bool ValidarPermisoFormula(ComponenteValidacion pComponenteValidacion, DatosLlamada pDatosLlamada, 
            List<TerminoClass> pTerminosClass, ConnectionClass pConnectionClass)
        {
            bool tieneConsulta = true;

            //Si tiene el LogIn puesto ------------>
            if (pDatosLlamada.EsConLogIn)
            {
                foreach (TerminoClass t in pTerminosClass)
                {
                    Boolean permisos = pComponenteValidacion.ValidarPermisoDato(pDatosLlamada, "PLACUE", "Consulta", t.Termino, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema);
                    
                    tieneConsulta &= permisos;
                }
            }
            return tieneConsulta;
        }

        /// <summary>
        /// Devuelve un array del tamaño de los rubros con la marca de aquellos rubros que están incluidos en la pFormula
        /// y los signos de los rubros correspondientes
        /// </summary>
        /// <param name="p_formula"></param>
        /// <param name="p_signo"></param>
        /// <returns></returns>
         private MarcasSigno[] ObtenerMarcas(string p_formula, out short p_signo, ComponenteValidacion pComponenteValidacion, DatosLlamada pDatosLlamada, bool pPrimeraLlamada, ConnectionClass pConnectionClass)
        {
            // One slot per account in Rubros; slots stay null for accounts that no term touches.
            MarcasSigno[] Marcas = new MarcasSigno[this.Rubros.Count];

            bool primer_termino = true;

            var terminosClass = TerminosDeFormula.GetTerminos(p_formula);

            // The formula sign comes from the first term only: either the nested base's sign or
            // the account's chapter sign.
            p_signo = 0;

            //Valido el permiso por formula antes de buscar en el Excel:
            if (pPrimeraLlamada)
            {
                // On refusal the all-null mark array is returned and p_signo stays 0.
                if (!ValidarPermisoFormula(pComponenteValidacion, pDatosLlamada, terminosClass, pConnectionClass))
                {
                    return Marcas;
                }
            }

            // Terms are applied in order, and later terms overwrite earlier marks for the same
            // account. The last term touching an account therefore decides its sign.
            foreach (TerminoClass uTermino in terminosClass)
            {
                if (this.EsBase(uTermino.Termino, pConnectionClass, pDatosLlamada)) //Es una base (o guión)
                {
                    string Formula_Base = GetFormulaDeBase(uTermino.Termino, pConnectionClass, pDatosLlamada);

                    MarcasSigno[] Marcas_Base;
                    short Signo_Base;

                    // A nested formula is marked into its own array with its own first-term sign,
                    // which the Marca below then scales.
                    Marcas_Base = ObtenerMarcas(Formula_Base, out Signo_Base, pComponenteValidacion, pDatosLlamada, false, pConnectionClass);

                    if (primer_termino)
                    {
                        p_signo = Signo_Base;
                    }

                    MarcasSigno Marca = new MarcasSigno();
                    Marca.Rubro = true;
                    // As for an account below, with the nested base's sign as its chapter sign;
                    // MarcarConjuntos applies it to the signs computed inside that base.
                    Marca.Signo = ((p_signo * Signo_Base * uTermino.Signo) > 0 ? (short)1 : (short)-1);

                    MarcarConjuntos(Marcas, Marcas_Base, Marca);
                }
                else //No es base entonces tengo un rubro
                {

                    short Signo_Rubro = GetSignoDeRubro(uTermino.Termino);

                    if (primer_termino)
                    {
                        p_signo = Signo_Rubro;
                    }

                    MarcasSigno Marca = new MarcasSigno();
                    Marca.Rubro = true;

                    // Worked case: if the first term's chapter sign is -1, a later added term with
                    // chapter sign -1 gives (-1)(-1)(1) = 1, so +1; with chapter sign 1 it gives
                    // -1. For the first term the product is its chapter sign squared times its
                    // term sign, and a zero product yields -1.
                    Marca.Signo = ((p_signo * Signo_Rubro * uTermino.Signo) >0 ? (short)1 : (short)-1);

                    // Marks every account whose code begins with the term. For example, term 41
                    // marks 41 and 4105 but not 4.
                    this.MarcarPrefijo(Marcas, uTermino.Termino, Marca);
                }

                primer_termino = false;
            }
            return Marcas;
        }

        /// <summary>
        /// Devuelve true si es una base: si el término no empieza por un dígito, si está marcado como base
        /// y no es rubro contable, o si es un rubro contable con apertura
        /// </summary>
        /// <param name="p_termino"></param>
        /// <returns></returns>
        private Boolean EsBase(string p_termino, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // The trimmed value is used only for the empty test and the first-character test; the
            // lookups below receive the untrimmed term.
            string termino = p_termino.Trim();

            if (termino == "")
            {
                return false;
            }

            BufferPSIG buffer = BufferPSIG.Instance(pDatosLlamada.EsLocalLlamada, true);

            // The chart lookup runs before any test, so it is made even for terms the
            // first-character test already decides.
            var listaRubros = buffer.GetPlan_de_Cuenta(p_termino, pConnectionClass, pDatosLlamada.Empresa);

            // Checks run in order: a non-digit first character, then a defined base with no chart
            // entries, then an account whose first chart entry is opened with Apertura s. Anything
            // else is treated as an account.
            if (!Char.IsDigit(termino[0])) //No empieza por 0-9 => tengo una base
            {
                return true;
            }
            else if (Bases.FirstOrDefault(a => a.Base.Trim() == p_termino) != null && listaRubros.Count == 0) //Claramente marcada como base y no es también rubro
            {
                return true;
            }
            else if (listaRubros.FirstOrDefault() != null && listaRubros.FirstOrDefault().Apertura != null && listaRubros.FirstOrDefault().Apertura.Value.TrimEnd().ToLower() == "s")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies each included mark of a nested base into the parent array, multiplying its sign
        /// by the term's mark sign. For example, -1 inside the base under a -1 term becomes +1.
        /// Slots not included in the nested base keep whatever they held.
        /// </summary>
        private void MarcarConjuntos(MarcasSigno[] p_marcas, MarcasSigno[] p_marcasNuevas, MarcasSigno p_marca)
        {
            for (int i = 0; i < p_marcasNuevas.Length; i++)
            {
                if (p_marcasNuevas[i] != null && p_marcasNuevas[i].Rubro == true)
                {
                    // A new object is made per slot, whereas MarcarPrefijo stores the same Marca
                    // instance in every matched slot.
                    p_marcas[i] = new MarcasSigno { Rubro = true, Signo = (short)(p_marcasNuevas[i].Signo * p_marca.Signo) };
                }
            }

        }

        /// <summary>
        /// Dado un array del tamaño de la cantidad de rubros y un prefijo, se fijan los que empiezan con el prefijo
        /// y se marcan en p_marcas con p_marca
        /// </summary>
        /// <param name="p_marcas"></param>
        /// <param name="p_prefijo"></param>
        private void MarcarPrefijo(MarcasSigno[] p_marcas, string p_prefijo, MarcasSigno p_marca)
        {
            int lenTest = p_prefijo.Length;

            for (int j = 0; j < p_marcas.Length; j++)
            {
                string prefijoMomento = "";
                // Codes shorter than the prefix are compared whole and so can never equal it. Only
                // codes that start with the prefix match.
                if (Rubros[j].Rubro.Length < lenTest)
                {
                    prefijoMomento = Rubros[j].Rubro;
                }
                else
                {
                    prefijoMomento = Rubros[j].Rubro.Substring(0, lenTest);
                }
                if (prefijoMomento == p_prefijo)
                {
                    p_marcas[j] = p_marca;
                }
            }
        } 
    }
}
