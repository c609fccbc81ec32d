using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Field Initializer class.
	/// </summary>
	public class FieldInitializer
	{
		/// <summary>
		/// Maps each FieldDescriptionAttribute name to its public field; filled once by the
		/// constructor and only read afterwards.
		/// </summary>
		ListDictionary m_fields = new ListDictionary();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="typeOfObject">Provide object type</param>
		/// <returns>void</returns>
		public FieldInitializer(System.Type typeOfObject)
		{
			Initialize(typeOfObject);
		}

		/// <summary>
		/// Set fields information.
		/// </summary>
		/// <param name="o">Provide Field Info</param>
		/// <returns>string[]</returns>
		public string[] SetFields(object o, StringTuple[] fieldInfos)
		{
			// Starts with every described field name and removes each one that gets set, so the
			// result lists the described fields the input never mentioned.
			ArrayList missingFields = new ArrayList(m_fields.Keys);

			foreach(StringTuple tup in fieldInfos)
			{
				try 
				{
					SetField(o, tup);
					missingFields.Remove(tup.Str1);
				}
				catch(System.Exception ex)
				{
					// The first failing pair stops the loop, so fields set before it keep their
					// new values on the object.
					throw new System.ArgumentException("Error in setting " + tup.Str1 + " field \n" + ex.Message);
				}
			}

			// An empty input array returns every described name; duplicate names in the input are
			// harmless because removing an absent name does nothing.
			return (string[])missingFields.ToArray(typeof(string));
		}
		
		/// <summary>
		/// Initializes object information.
		/// </summary>
		/// <param name="t">Provide object type</param>
		/// <returns>void</returns>
		void Initialize(System.Type t)
		{
			// GetFields with no flags returns only public fields, so private fields are never
			// filled even when they carry the attribute.
			FieldInfo[] t_Fields = t.GetFields();
			object[] attrs;
			FieldDescriptionAttribute desc;

			foreach(FieldInfo fi in t_Fields)
			{
				attrs = fi.GetCustomAttributes(typeof(FieldDescriptionAttribute), false);

				foreach(object o in attrs)
				{
					desc = o as FieldDescriptionAttribute;
					if (desc != null)
					{
						// ListDictionary.Add throws on a duplicate key, so two fields described
						// with the same name make construction fail.
						m_fields.Add(desc.Name, fi);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Sets field information.
		/// </summary>
		/// <param name="o">Object instance reference</param>
		/// <param name="info">Provide string</param>
		/// <returns>void</returns>
		void SetField(object o, StringTuple info)
		{
			// A name with no described field throws rather than being skipped.
			if (m_fields.Contains(info.Str1))
			{
				FieldInfo fi = m_fields[info.Str1] as FieldInfo;
				if(fi != null)
				{
					object v = ConvertValue(info.Str2, fi.FieldType);
						
					fi.SetValue(o, v);
				}
			}
			else
			{
				throw new System.ArgumentException("Field \"" + info.Str1 + "\" doesn't exist");
			}
		}

		/// <summary>
		/// Converts value information.
		/// </summary>
		/// <param name="val">Provide string</param>
		/// <param name="type">Provide object type</param>
		/// <returns>object</returns>
		object ConvertValue(string val, System.Type type)
		{
			object r = null;
			
			// Types are matched by simple name, so any type called Double, Single, Int32, Boolean
			// or String in another namespace also takes these branches.
			if (type.Name == "Double")
			{
				// XmlConvert parses culture-invariant XML forms, so "1.5" always means one and a
				// half whatever the machine locale.
				r = System.Xml.XmlConvert.ToDouble(val);
			}
			else if (type.Name == "Single")
			{
				r = System.Xml.XmlConvert.ToSingle(val);
			}
			else if (type.Name == "Int32")
			{
				r = System.Xml.XmlConvert.ToInt32(val);
			}
			else if (type.Name == "Boolean")
			{
				// XmlConvert only accepts lower-case "true", "false", "1" and "0", so the value is
				// lowered first to let "True" through.
				r = System.Xml.XmlConvert.ToBoolean(val.ToLower());
			}
			else if (type.Name == "String")
			{
				r = val;
			}
			else if (type.IsSubclassOf(typeof(System.Enum)))
			{
				r = AttributedEnum.Parse(type, val, true);
				// A null result from the enum parse means the text matched no value.
				if (r == null)
				{
					throw new System.ArithmeticException("Unknown value \"" + val + "\"");
				}
			}
			else
			{
				throw new System.ArgumentException("Unsupported field type");
			}
			return r;
		}
	}

	/// <summary>
	/// Field Description attribute.
	/// Any class can use this class for field description.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FieldDescriptionAttribute : Attribute
	{
		string name;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Provide nume</param>
		/// <returns>void</returns>
		public FieldDescriptionAttribute(string name)
		{
			this.name = name;
		}
		
		/// <summary>
		/// Returns name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// Defines user interface for setting a pair of two strings as one entity.
	/// </summary>
	public class StringTuple
	{
		/// <summary>
		/// Public field for setting a string.
		/// </summary>
		public string Str1;
		/// <summary>
		/// Public field for setting a string.
		/// </summary>
		public string Str2;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="str1">Provide string</param>
		/// <param name="str2">Provide string</param>
		/// <returns>void</returns>
		public StringTuple(string str1, string str2)
		{
			Str1 = str1;
			Str2 = str2;
		}
	}
}
