/*
 * Adds save and recall to trace settings: the data source, the source file, file extensions and a
 * show-saved-trace switch.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface ISavableTraceParameters : ITraceParameters
	{
		IEnumParameter<TraceDataSource> TraceContent{get;}

		IStringParameter SourceFilename{get;}

		string SaveFileExtension{get;}
		
		string RecallFileExtension{get;}

		IBooleanParameter ShowSavedTrace{get;}
	}
}
