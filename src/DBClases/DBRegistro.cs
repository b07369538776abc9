using System.Collections.Generic;
using System.Data;
using System.Reflection;
using DALDataObject;

namespace DBClases
{
    /// <summary>
    /// Base of the row classes: every public CCustomField property is one column, named as the
    /// property in lower case, and is filled by that name from a reader's current row or a DataRow.
    /// </summary>
    public abstract class DBRegistro
    {
        protected DBRegistro()
        {
            this.Properties = new List<CCustomField>();
            foreach (PropertyInfo wProp in this.GetType().GetProperties())
            {
                if (!typeof(CCustomField).IsAssignableFrom(wProp.PropertyType)) continue;
                CCustomField wField = (CCustomField)System.Activator.CreateInstance(wProp.PropertyType);
                wField.FieldName = wProp.Name.ToLowerInvariant();
                wProp.SetValue(this, wField);
                this.Properties.Add(wField);
            }
        }

        public List<CCustomField> Properties { get; private set; }

        public void Cargar(IDataRecord pRegistro)
        {
            for (int i = 0; i < pRegistro.FieldCount; i++)
            {
                CCustomField wField = this.Campo(pRegistro.GetName(i));
                if (wField != null) wField.CargarValor(pRegistro.GetValue(i));
            }
        }

        public void Cargar(DataRow pFila)
        {
            foreach (DataColumn wColumna in pFila.Table.Columns)
            {
                CCustomField wField = this.Campo(wColumna.ColumnName);
                if (wField != null) wField.CargarValor(pFila[wColumna]);
            }
        }

        private CCustomField Campo(string pNombre)
        {
            string wNombre = pNombre.ToLowerInvariant();
            return this.Properties.Find(p => p.FieldName == wNombre);
        }
    }
}
