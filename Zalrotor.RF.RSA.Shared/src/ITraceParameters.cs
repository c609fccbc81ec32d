/*
 * One trace's settings: enable, active, freeze and validity switches, short descriptions, its
 * trace selection and a settings description.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface ITraceParameters
	{
		IBooleanParameter Enable{get;}
		
		IBooleanParameter Active{get;}
		
		IBooleanParameter FreezeInView{get;}
		
		string ShortDescription{get;}
		string ReallyShortDescription{get;}

		TraceSelection Trace{get;}

		IStringParameter SettingsDescription{get;}

		IBooleanParameter Valid{get;}		  

	}
}
