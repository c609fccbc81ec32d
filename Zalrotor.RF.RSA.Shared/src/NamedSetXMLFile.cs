using System;
using System.Collections;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Reads named sets of string pairs from an XML file.
	/// </summary>
	public class NamedSetXMLFile : IDisposable
	{
		const string s_docVersionAttribute = "version";
		const string s_nameAttribute = "name";

		string m_fileName;
		XmlTextReader m_reader = null;
		string m_docVersionValue;
		string[] m_sets = null;
		string m_docElement = "NamedSet";

		/// <summary>
		/// Constructor
		/// </summary> 
		/// <returns>void</returns>
		public NamedSetXMLFile() 
		{			
		}

		/// <summary>
		/// Opens the file with the provided filename
		/// </summary>
		/// <param name="fileName">Filename to be opened.</param>
		/// <returns>true if file successfully opened, false if not</returns>
		public bool Open(string fileName) 
		{
			if (m_reader != null)
				Close();

			bool rtValue = false;
			try 
			{			
				m_reader = new XmlTextReader(fileName);
				if (m_reader != null)
				{
					//don't bloat the data with "empty" strings.
					m_reader.WhitespaceHandling = WhitespaceHandling.None;
					// Stops external entities and DTDs from being fetched while reading.
					m_reader.XmlResolver = null;
					// A false result means the version did not match; an unexpected root element
					// throws instead, which the catch below turns into false.
					rtValue = ReadHeader();
					if (rtValue == false)
						Close();
				}
			} 
			catch(Exception) 
			{
				Close();
				rtValue = false;
			}

			// The file name is kept only on success and is used in later error messages.
			if (rtValue)
				m_fileName = fileName;
			
			return rtValue;
		}

		/// <summary>
		/// Closes the file without throwing the exception
		/// </summary>
		public void Close() 
		{
			try 
			{
				// will implicitly close the file
				if (m_reader != null) 
				{
					m_reader.Close();
					m_reader = null;
				}
			} 
			catch 
			{
				// ignore
			}
		}

		/// <summary>
		/// Access to the Set with the given name, throws exceptions on failed XML format.
		/// </summary>
		/// <param name="setName">Name of set</param>
		/// <returns>The values of the set, or null if the set isn't found</returns>
		public StringTuple [] GetSet(string setName)
		{
			// Reads forward from the current reader position, so asking for a set that lies before
			// that position returns null.
			return getSet(setName);
		}

		/// <summary>
		/// Set the document version expected.
		/// Documents that have this attribute but mismatch the value
		/// will be considered an incorrect format, documents 
		/// with no attribute specified will be considered correct
		/// unless a version is expected.
		/// </summary>
		public string DocumentVersion
		{
			set { m_docVersionValue = value; }
		}

		/// <summary>
		/// Set the document name expected
		/// </summary>
		public string DocumentName
		{
			set { m_docElement = value; }
		}

		/// <summary>
		/// Contains the available sets, valid after the file is opened.
		/// </summary>
		public string[] Sets
		{
			get	
			{
				// Reads through the document each time it is called, moving the shared reader, so
				// calling it before GetSet changes what GetSet can find.
				ReadSetNames();
				return m_sets;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose function
		/// </summary>
		/// <returns>void</returns>
		public void Dispose()
		{
			Close();
		}

		#endregion
		
		#region privates

		/// <summary>
		/// Reads the header information and compares the values provided.
		/// </summary>
		/// <returns>bool</returns>
		bool ReadHeader()
		{
			//get doc node
			m_reader.MoveToContent();
			// The root element must have the expected document name, which defaults to "NamedSet".
			if (m_reader.Name != m_docElement)
				throw new System.Xml.XmlException("Invalid " + m_docElement + " document", null, m_reader.LineNumber, m_reader.LinePosition );

			bool valid = true;
			//get version
			string val = m_reader.GetAttribute(s_docVersionAttribute);
			// A missing version attribute is valid only when no version is expected; with no
			// version expected, any value is accepted.
			if (val == null) 
			{
				if (m_docVersionValue != null)
					valid = false;
			}
			else if (m_docVersionValue != null)
			{
				valid = (m_docVersionValue == val);
			}

			return valid;
		}

		/// <summary>
		/// Reads the set information, stores in string array.
		/// </summary>
		/// <returns>void</returns>
		void ReadSetNames()
		{
			// Stays empty if no file is open or the root has no content.
			m_sets = new string[0] ;
			try
			{
				if (m_reader != null)
				{
					if (XmlHelpers.SkipToElementContent(m_reader))
					{
						ArrayList sets = new ArrayList();
						while (true)
						{
							m_reader.MoveToContent();
							
							if (m_reader.NodeType != XmlNodeType.Element)
								break;

							// A set is named by its name attribute, or by its element name when it
							// has none.
							string name = m_reader.GetAttribute(s_nameAttribute);
							if (name == null)
								name = m_reader.Name;

							sets.Add(name);
							//read next set.
							m_reader.Skip();
						}
						// Duplicate names are kept in document order.
						m_sets = (string [])sets.ToArray(typeof(string));
					}

				}
			}
			catch(System.Xml.XmlException xmle)
			{
				throw new ArgumentException("Error in reading Set names for " + m_fileName + "\n" + xmle.Message + " at Line " + xmle.LineNumber);
			}
		}

		/// <summary>
		/// Finds the named set.  Reader should be on content of set level.
		/// </summary>
		/// <param name="reader">Text reader reference</param>
		/// <param name="setName">Set name</param>
		/// <returns>false if the set isn't found.</returns>
		bool SkipToSetName(XmlReader reader, string setName)
		{
			bool found = false;
			do 
			{
				if (reader.NodeType == XmlNodeType.Element) 
				{
					// Matches either the element name or the name attribute, in the same way
					// ReadSetNames names sets.
					if (reader.Name == setName || reader.GetAttribute(s_nameAttribute) == setName)
					{
						found = true;
						break;
					}
				}

				if (XmlHelpers.EOF(reader))
					break;					

				// Reaching the root's end element ends the search without a match.
				if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == 0)
					break;

				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.Read();
					reader.MoveToContent();
				}
				else
				{
					// Skip jumps over a whole element and its children, so nested elements are
					// never searched.
					reader.Skip();
				}

			} while (reader.ReadState != ReadState.Error);

			return found;
		}

		/// <summary>
		/// Reads the fields of the set with the given name
		/// </summary>
		/// <param name="name">Name of the set</param>
		/// <returns>The fields of the set, or null if the set isn't found</returns>
		StringTuple []getSet(string name)
		{
			StringTuple []ret = null;

			try
			{
				if (m_reader != null)
				{
					// Starts from the reader's current position, not the beginning of the file.
					m_reader.Read();
					if (SkipToSetName(m_reader, name))
					{
						ArrayList fields = new ArrayList();
						bool isEmpty = m_reader.IsEmptyElement;
						m_reader.Read();	// move to next content
						// Depth of the set's direct children; anything deeper is skipped below.
						int d = m_reader.Depth;	// in case somebody nests in a source condition set.
						while (!isEmpty)
						{
							m_reader.MoveToContent();
							if (m_reader.Depth > d)
							{
								m_reader.Skip();
								continue;
							}

							if (m_reader.NodeType == XmlNodeType.EndElement)
								break;

							if (m_reader.NodeType != XmlNodeType.Element)
								break;

							// Each direct child becomes a name/text pair; ReadElementString throws
							// XmlException if the child has child elements, and that surfaces as
							// an ArgumentException.
							fields.Add(new StringTuple(m_reader.Name, 
								m_reader.ReadElementString(m_reader.Name)));
						}					
						// A set found with no children gives an empty array, which is different
						// from null for a set not found.
						ret = (StringTuple []) fields.ToArray(typeof(StringTuple));
					}
				}
				return ret;
			}
			catch(System.Xml.XmlException xmle)
			{
				throw new ArgumentException("Error in reading Set " + name + " from " + m_fileName + "\n" + xmle.Message);
			}
		}

		#endregion
	}
}
