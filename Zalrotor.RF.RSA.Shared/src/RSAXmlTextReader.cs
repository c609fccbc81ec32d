using System.IO;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An xml text reader that knows its file name and document version.  
	/// </summary>
	public class RSAXmlTextReader : XmlTextReader
	{
		/// <summary>
		/// The file name is kept only for callers to query. The reader itself parses the stream
		/// alone.
		/// </summary>
		public RSAXmlTextReader(Stream stream, string fileName) : base(stream) 
		{
			this.fileName = fileName;
		}

		public string FileName
		{
			get { return fileName; }
		}

		public int DocumentMajorVersion
		{
			get { return docMajorVersion; }
			set { docMajorVersion = value; }
		}

		public int DocumentMinorVersion
		{
			get { return docMinorVersion; }
			set { docMinorVersion = value; }
		}

		#region DATA
		private string fileName = null;
		/// <summary>
		/// -1 means no document version has been set yet; callers fill these in after reading the
		/// header.
		/// </summary>
		private int docMajorVersion = -1;
		private int docMinorVersion = -1;
		#endregion
	}
}
