namespace Zalrotor.Data
{
    /// <summary>
    /// Data file object for accesing Res files.
    /// </summary>
    public class RSA6100DataFile : DataFile
    {
        public RSA6100DataFile()
        {
        }


        /// <summary>
        /// File extension used to denote a Res data file
        /// </summary>
        public static string FileExtension
        {
            get { return "tiq"; }
        }

        protected override string SchemaFile
        {
            get
            {
                string schema = "RSA6100V2.xsd";

				// V1 File Schema
                if( Mode == OpenMode.Read && V1File )
				{
					schema = "RSA6100.xsd";
				}
        
                return schema;
        
            }
        }

        /// <summary>
        /// Create product specific DataSetsHeader class
        /// </summary>
        /// <returns>RsaDataSetsHeader DataSetsHeader</returns>
        protected override DataSetsHeader CreateDataSetsHeader()
        {
            return new RSA6100DataSetsHeader();
        }
    }

}
