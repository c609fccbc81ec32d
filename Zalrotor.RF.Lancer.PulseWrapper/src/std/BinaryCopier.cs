using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;

namespace std
{
	/// <summary>
	/// Opaque native type; CopyBinary hands both pointers unchanged to Module1.CopyBinary.
	/// </summary>
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct BinaryCopier
	{
		[SpecialName]
		public unsafe static void CopyBinary(BinaryCopier* destination, BinaryCopier* source)
		{
			global::Module1.CopyBinary(destination, source);
		}
	}
}
