using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{ 
	/// <summary>
	/// A container of other targets ( called an provider) and/or parameters. 
	/// All target providers AND ALL SaveTargets must implement this class. This provides the interface to save and restore the target to system. 
	/// Typically this is implemented through a base class with the defaulted member SaveTargets initialized to the children of this class,
	/// ParameterInput stores all of the parameters this analysis uses
	/// Plus necessary overrides
	/// The AnalysisChains class stores all activations and their initialized istatedatabase parameters ( such as linking a measurement's 
	/// port to acquistition source).
	/// The System class is the shell application (Main). It stores the AnalysisChains class.
	/// </summary>
	public interface ISaveTarget: IDisposable
	{ 
		// public interface as opposed to EtsUtilityPublic so that S/R here does not depend
		// on anything higher up in the system

		// float for T & F & D, bool for ALL
		/// <summary>
		/// Print out all settings of this target to given writer
		/// </summary>
		/// <param name="writer">a reference to an open writer for the save file</param>
		/// <param name="saveWhat">results of the command "MEAS:SAV? &lt;PlugIn&gt;," indicate the yes/no/default settings
		/// for each of the beginning three parameters ( and the last boolean option).</param>
		void Save (XmlWriter writer, SaveSubset saveWhat);
		/// <summary>
		/// Restore should read back exactly the subset written by Save with the same SaveSubset.
		/// </summary>
		void Restore (XmlReader reader, SaveSubset restoreWhat);
		/// <summary>
		/// Resets only the parts named by the subset.
		/// </summary>
		void Default(SaveSubset defaultWhat);

	};

}
