using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Used as the XWaveform for the decoded symbol waveform.  Adds ability to format the Y values as
	/// either binary or hex.
	/// </summary>
	[Serializable]
	public class DecodedSymbolWaveform : ImplicitXWaveform
	{
		#region Constructors

		/// <summary>
		/// The false argument is passed through to the base waveform unchanged; capacity is the
		/// initial point count.
		/// </summary>
		public DecodedSymbolWaveform(int capacity)
			: base(capacity, false)
		{
			// Do nothing
		}

		public DecodedSymbolWaveform(DecodedSymbolWaveform wfm)
			: base(wfm)
		{
			m_symbolReadout = wfm.m_symbolReadout;
			m_bitsPerSymbol = wfm.m_bitsPerSymbol;
			m_digitsPerSymbol = wfm.m_digitsPerSymbol;
		}

		public override IWaveform Clone()
		{
			return new DecodedSymbolWaveform(this);
		}

		#endregion Constructors

		#region Privates

		/// <summary>
		/// Copied by the copy constructor, so a clone keeps the readout mode and the bits and
		/// digits per symbol of the original.
		/// </summary>
		GPSymbolReadout m_symbolReadout;

        int m_bitsPerSymbol = 1;

        int m_digitsPerSymbol = 1;

		#endregion Privates

		#region Properties

        public GPSymbolReadout SymbolReadout
		{
			get { return m_symbolReadout; }
			set	{ m_symbolReadout = value; }

		}

        public int DigitsPerSymbol
        {
            get { return m_digitsPerSymbol; }
            set { m_digitsPerSymbol = value; }
        }

        public int BitsPerSymbol
        {
            get { return m_bitsPerSymbol; }
            set { m_bitsPerSymbol = value; }
        }

		#endregion Properties

		#region Methods

		public override IWaveformInternal CloneInternal()
		{
			return new DecodedSymbolWaveform(this);
		}


        /// <summary>
        /// The Y value is truncated toward zero into a short, so 5.9 shows as symbol 5 and values
        /// outside the short range wrap.
        /// </summary>
        public override string FormatYValue(double y)
        {
            string retVal = null;

            short symbol = (short)y;

            // Check the symbol format
            if (m_symbolReadout == GPSymbolReadout.Hex)
            {
                // In hex mode the symbol is first masked to BitsPerSymbol bits and then padded to
                // DigitsPerSymbol hex digits.
                retVal = SymbolFormatter.ConvertToHex(symbol, m_digitsPerSymbol, m_bitsPerSymbol);
            }
            else
            {
                // In binary mode DigitsPerSymbol is the number of bits shown, and BitsPerSymbol is
                // ignored.
                retVal = SymbolFormatter.ConvertToBinary(symbol, m_digitsPerSymbol);
            }
            return retVal;
        }

		#endregion Methods
	}
}
