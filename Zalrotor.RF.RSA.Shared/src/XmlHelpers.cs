using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// XmlHelpers is a collection of convenience methods used for reading an xml document stream.  
	/// </summary>
	public class XmlHelpers
	{
		/// <summary>
		/// Read to the next element content.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <returns></returns>
		public static bool SkipToElementContent(XmlReader reader)
		{
			// Records the start element's depth so the reader can tell afterwards whether it moved
			// into child content or straight past an empty or closed element.
			int depth	= reader.Depth;
			// Current position must be start element.
			reader.ReadStartElement();
			// Read children, stop when a start element at same depth.
			if (reader.Depth > depth)
			{
				reader.MoveToContent();
				// True means the reader is now at the first content node inside the element, with
				// any leading whitespace skipped.
				return true;
			}
			// False when the element had no children, for example an empty element, and the reader
			// is already past it.
			return false;
		}

		/// <summary>
		/// Skip to an element.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <param name="element">The name of the element to skip to.</param>
		/// <returns></returns>
		public static bool SkipToElement(XmlReader reader, string element)
		{
			return SkipTo(reader, element, XmlNodeType.Element);
		}
        /// <summary>
        /// Skip to one of the given types of element.
        /// </summary>
        /// <param name="reader">The document reader.</param>
        /// <param name="elements">The names of the types of element to skip to.</param>
        /// <returns>null if not found, the element if found.</returns>
        public static string SkipToElement(XmlReader reader, string[] elements)
        {
            return SkipToElement(reader, elements, null);
        }
        /// <summary>
        /// Skip to one of the given types of element.
        /// </summary>
        /// <param name="reader">The document reader.</param>
        /// <param name="elements">The names of the types of element to skip to.</param>
        /// <param name="endElement">The end element of the containing element, if given</param>
        /// <returns>null if not found, the element if found.</returns>
        public static string SkipToElement(XmlReader reader, string[] elements, string endElement)
        {
            // Stays null unless one of the names matches, so callers can tell "not found" apart
            // from the name that was found.
            string result = null;
            do
            {
                foreach (string elementName in elements)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == elementName)
                    {
                        result = elementName;
                        break;
                    }
                }
                // When several names are given, the first match in the array wins; EOF stops the
                // search with no match.
                if (result != null || EOF(reader))
                    break;
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Stops at the given containing end element or at the root's end, so the
                    // search never runs past its parent.
                    if ((endElement != null && reader.Name == endElement) || reader.Depth == 0)
                        break;
                    // Moves past an end element that does not bound the search; Skip would not
                    // advance it in the same way.
                    reader.Read();
                    reader.MoveToContent();
                }
                else
                    reader.Skip();
            } while (reader.ReadState != ReadState.Error);
            return result;
        }
        /// <summary>
		/// Read to the next end element.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <param name="element">The name of the end element to skip to.</param>
		/// <returns></returns>
		public static bool SkipToEndElement(XmlReader reader, string element)
		{
			return SkipTo(reader, element, XmlNodeType.EndElement);
		}

        /// <summary>
        /// Is the reader positioned at the end element with the given name? 
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="element"></param>
        public static bool AtEndElement(XmlReader reader, string element)
        {
            return (reader.NodeType == XmlNodeType.EndElement && reader.Name == element);
        }
        /// <summary>
        /// Is the reader positioned at the start element with the given name? 
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="element"></param>
        public static bool AtElement(XmlReader reader, string element)
        {
            return (reader.NodeType == XmlNodeType.Element && reader.Name == element);
        }

		/// <summary>
		/// Read to the next child element in a complex element context with a specific element name.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <param name="parentElement">The parent element name.</param>
		/// <param name="childElement">The child element name to look for.</param>
		/// <returns></returns>
		public static bool SkipToNextChildInComplexElement(XmlReader reader, string parentElement, string childElement)
		{
			string result = SkipToNextChildInComplexElementInternal(reader, parentElement, childElement);
			return (result != null);
		}

		/// <summary>
		/// Read to the next child element in a complex element context.  Returns 
		/// when ready to read child element data.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <param name="parentElement">The parent element name.</param>
		/// <returns>The name of the child element or null.</returns>
		public static string SkipToNextChildInComplexElement2(XmlReader reader, string parentElement)
		{
			return SkipToNextChildInComplexElementInternal(reader, parentElement, null);
		}

		/// <summary>
		/// Is EOF.  
		/// </summary>
		/// <param name="reader">The document reader.</param>
		/// <returns></returns>
		public static bool EOF(XmlReader reader)
		{
			return reader.ReadState == ReadState.EndOfFile;
		}

		#region PRIVATE
		/// <summary>
		/// No Ctor.  
		/// </summary>
		private XmlHelpers()
		{
		}
	
		/// <summary>
		/// Walks siblings and climbs out of closed parents until it reaches a node of the given
		/// type and name, the root end element, EOF, or a reader error.
		/// </summary>
		private static bool SkipTo(XmlReader reader, string element, XmlNodeType type)
		{
			bool found = false;
			do
			{
				if (reader.NodeType == type && reader.Name == element)
				{
					found = true;
					break;
				}
				if (EOF(reader))
					break;
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (reader.Depth == 0)
						break;
					reader.Read();
					reader.MoveToContent();
				}
				else
					reader.Skip();
			}
			while (reader.ReadState != ReadState.Error);
			return found;
		}

		/// <summary>
		/// A null childElement accepts any child element. When the reader sits on the parent start
		/// element, it enters it first and keeps looking. An empty parent yields null.
		/// </summary>
		private static string SkipToNextChildInComplexElementInternal(XmlReader reader, string parentElement, string childElement)
		{
			string result = null;
			do
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == parentElement)
				{
					int depth = reader.Depth;
					reader.ReadStartElement(parentElement);
					// A parent that has children keeps looking from its first child; an empty
					// parent ends the search with null.
					if (reader.Depth > depth)
						continue;
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					if (childElement == null || reader.Name == childElement)
					{
						result = reader.Name;
						break;
					}
				}
				// Reaching the parent's end element ends the search, so the reader is left on that
				// end tag with a null result.
				if ((reader.NodeType == XmlNodeType.EndElement && reader.Name == parentElement) || EOF(reader))
					break;
				else
					reader.Skip();
			}
			while (true);
			return result;
		}

		#endregion
	}
}
