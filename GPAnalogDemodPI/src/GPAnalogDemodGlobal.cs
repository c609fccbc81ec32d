using System;
using System.Linq;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class GPAnalogDemodGlobal 
{
	//Mapping from the RSA Enum to the PI Enum for the Demod Combobox on the main panel
	static public EnumMappings MapGPAnalogDemod;

    static GPAnalogDemodGlobal()
	{
        MapGPAnalogDemod = new EnumMappings(); 
		// The text before "|" matches the ids that SetMeasId assigns, so the two lists must change
		// together.
		MapGPAnalogDemod.Add(GPAnalogDemodMeas.AM, "amDemod|0");
		MapGPAnalogDemod.Add(GPAnalogDemodMeas.FM,"fmDemod|0");
		MapGPAnalogDemod.Add(GPAnalogDemodMeas.PM,"pmDemod|0");
		MapGPAnalogDemod.FinishedAdds();

	}
}
