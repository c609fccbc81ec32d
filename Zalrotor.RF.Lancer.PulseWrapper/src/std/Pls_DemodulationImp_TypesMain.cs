using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.VisualC;

namespace std
{
	/// <summary>
	/// Stands in for a native C++ type; it is only ever handled through pointers and the work is
	/// done by Module1.CopyForward.
	/// </summary>
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct ForwardCopier
	{
		[SpecialName]
		public unsafe static void CopyForward(ForwardCopier* destination, ForwardCopier* source)
		{
			global::Module1.CopyForward(destination, source);
		}
	}
	/// <summary>
	/// Opaque native type; CopyRange forwards both pointers unchanged to Module1.CopyRange.
	/// </summary>
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct RangeCopier
	{
		[SpecialName]
		public unsafe static void CopyRange(RangeCopier* destination, RangeCopier* source)
		{
			global::Module1.CopyRange(destination, source);
		}
	}
	/// <summary>
	/// Opaque native type used only through pointers; SwapValues forwards to Module1.SwapValues.
	/// </summary>
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct SwapHelper
	{
		[SpecialName]
		public unsafe static void SwapValues(SwapHelper* destination, SwapHelper* source)
		{
			global::Module1.SwapValues(destination, source);
		}
	}
}
