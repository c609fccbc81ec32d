namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// A bit map of types of changes that occurred in an IDependent's Depends relation.
	/// </summary>
	[System.Flags]
	public enum ChangeReason
	{
		/// <summary>
		/// NoChange uses its own bit rather than zero, so a mask holding only NoChange still tests
		/// as set; combine flags with bitwise OR and test each with HasFlag or a mask.
		/// </summary>
		NoChange = 0x01,
		ValueChanged = 0x02,		//  a value in the Depends property assignment had its Value changed
		DefaultChanged = 0x04,		//  a value in the Depends property assignment had its DefaultValue changed
		ChildChanged = 0x08,
		Disposed = 0x10,
		Change1 = 0x20,
		Change2 = 0x40,
		Change3 = 0x80,
		Change4 = 0x100,
		Change5 = 0x200,
		Change6 = 0x400,
		Change7 = 0x800,
		Change8 = 0x1000,
		Change9 = 0x2000,
		Change10 = 0x4000,
		Change11 = 0x8000,
		Change12 = 0x10000,
		Change13 = 0x20000,
		Change14 = 0x40000,
		Change15 = 0x80000,
		Change16 = 0x100000,
		Change17 = 0x200000,
		Change18 = 0x400000,
		Change19 = 0x800000,
		/// <summary>
		/// Bit 24 follows Change19 directly; a new flag needs a free single bit below bit 31 to
		/// stay within the int range.
		/// </summary>
		Incremented = 0x1000000		//  When the depends property is incremented
	}
}
