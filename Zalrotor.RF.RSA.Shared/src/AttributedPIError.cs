/*
 * Reads PIErrorAttribute and SourceConditionDestinationAttribute metadata attached to enum members
 * through reflection. The enum value is mapped to its named field, and the first attribute of the
 * requested type on that field is returned. A null value, or one that matches no named member,
 * yields null.
 */
using System;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
	public class AttributedPIError
	{
		/// <param name="enumValue">Enum value.</param>
		public static PIErrorAttribute ErrorInformation(object enumValue)
		{
			PIErrorAttribute attrib = null;

			if (enumValue != null)
				attrib = GetError(enumValue, GetFieldInfo(enumValue));

			return attrib;
		}

		/// <param name="enumValue">Enum value.</param>
		public static SourceConditionDestinationAttribute SourceDestinationInformation(object enumValue)
		{
			SourceConditionDestinationAttribute attrib = null;

			if (enumValue != null)
				attrib = GetDestination(enumValue, GetFieldInfo(enumValue));

			return attrib;
		}
		
		private static FieldInfo GetFieldInfo(object enumValue)
		{
			Type enumType = enumValue.GetType();
			// Enum.GetName returns null when the value matches no declared member, such as an
			// undefined number; a non-enum argument makes it throw.
			string name = Enum.GetName(enumType, enumValue);
			return name == null ? null : enumType.GetField(name);
		}

		private static PIErrorAttribute GetError(object enumValue, FieldInfo fieldInfo)
		{
			PIErrorAttribute attrib = null;

			if (fieldInfo != null)
			{
				// Get the field that contains the attributes.
				object[] attributes = fieldInfo.GetCustomAttributes(typeof(PIErrorAttribute), false);

				// GetCustomAttributes is already filtered by type, so the first element is
				// returned; with no such attribute the result stays null.
				foreach (Attribute attribute in attributes)
				{
					attrib = attribute as PIErrorAttribute;

					if (attrib != null)
						break;
				}
			}

			return attrib;
		}

		private static SourceConditionDestinationAttribute GetDestination(object enumValue, FieldInfo fieldInfo)
		{
			SourceConditionDestinationAttribute attrib = null;

			if (fieldInfo != null)
			{
				// Get the field that contains the attributes.
				object[] attributes = fieldInfo.GetCustomAttributes(typeof(SourceConditionDestinationAttribute), false);

				foreach (Attribute attribute in attributes)
				{
					attrib = attribute as SourceConditionDestinationAttribute;

					if (attrib != null)
						break;
				}
			}

			return attrib;
		}
	}
}
