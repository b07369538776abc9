using System;
using System.Globalization;

namespace DALDataObject
{
    /// <summary>
    /// One column of a row class: its name, its CLR type and its value as text.
    /// </summary>
    public abstract class CCustomField
    {
        public string FieldName { get; set; }

        public abstract Type PropertyType { get; }

        public abstract string StrValue { get; }

        /// <summary>Takes the column's value as the database returned it (DBNull for NULL).</summary>
        public abstract void CargarValor(object pValor);
    }

    /// <summary>
    /// A column with a typed Value. NULL is kept as the type's default value.
    /// </summary>
    public class CField<T> : CCustomField
    {
        public T Value { get; set; }

        public override Type PropertyType
        {
            get { return typeof(T); }
        }

        public override string StrValue
        {
            get
            {
                object wValor = this.Value;
                if (wValor == null) return string.Empty;
                if (wValor is DateTime) return ((DateTime)wValor).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                return Convert.ToString(wValor, CultureInfo.InvariantCulture);
            }
        }

        public override void CargarValor(object pValor)
        {
            if (pValor == null || pValor is DBNull)
                this.Value = default(T);
            else if (typeof(T) == typeof(string))
                this.Value = (T)(object)Convert.ToString(pValor, CultureInfo.InvariantCulture).TrimEnd();
            else
                this.Value = (T)Convert.ChangeType(pValor, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class CStringField : CField<string> { }

    public class CShortField : CField<short> { }

    public class CIntField : CField<int> { }

    public class CDoubleField : CField<double> { }

    public class CDecimalField : CField<decimal> { }

    public class CDateTimeField : CField<DateTime> { }
}
