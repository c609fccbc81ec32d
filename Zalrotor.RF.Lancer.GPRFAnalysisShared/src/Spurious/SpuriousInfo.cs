/*
 * Holds a spur's range name, which starts as an empty string.
 */
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
	[Serializable]
	public class SpuriousInfo
	{		
		public string Range = string.Empty;
	}
}
