using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// (new) Interface for reading instrument hardware configuration
	/// </summary>
	public interface IProvideConfigurationPersistence2
	{
		/// <summary>
		/// Returns false if the value could not be read.
		/// </summary>
		bool GetSerialNumber(out string serial);
		bool GetProductNomenclature(out string nomenclature);

		/// <summary>
		/// Read a 64-bit option mask. 
		/// </summary>
		/// <param name="optionMaskObject">a C# object of type uInt64. It is passed as Object
		/// to support lack of reflection and delegates across the managed/unmanaged boundary.</param>
		bool GetOptionMask(out object optionMaskObject);
	}
}
