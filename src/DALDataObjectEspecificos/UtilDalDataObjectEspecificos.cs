namespace DALDataObjectEspecificos
{
    /// <summary>The shared instance of the specific DALs' helpers.</summary>
    public class UtilDalDataObjectEspecificos
    {
        private static readonly UtilDalDataObjectEspecificos mInstance = new UtilDalDataObjectEspecificos();

        public static UtilDalDataObjectEspecificos Instance
        {
            get { return mInstance; }
        }
    }
}
