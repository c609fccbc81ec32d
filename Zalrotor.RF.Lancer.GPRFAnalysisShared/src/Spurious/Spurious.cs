/*
 * Wraps one spur as scalar results, covering frequency, relative frequency, absolute and relative
 * peak amplitude, and the limit at each peak, and decides whether it fails its limits. The limit
 * mode starts as Off and can only be set through the write-only LimitTypeSelection; until then,
 * every violation check returns false. ViolatesLimits combines the absolute and relative checks by
 * that mode. CompareTo orders spurs by absolute peak amplitude, largest first.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public class Spurious : RemotableObject, ISpurious, IComparable<Spurious>
    {
    	private SpuriousInfo m_info;
        private IScalarResult m_freq;
        private IScalarResult m_relFreq;
        private IScalarResult m_absAmpl;
        private IScalarResult m_absLim;
        private IScalarResult m_relAmpl;
        private IScalarResult m_relLim;
        
        /// <summary>
        /// Under Off, all three violation properties are false, so LimitTypeSelection must be set
        /// before the checks mean anything.
        /// </summary>
        private LimitType m_limitType = LimitType.Off;
        private bool m_inactive;
        
        public Spurious(SpuriousInfo info, IScalarResult freq, IScalarResult relFreq, IScalarResult absAmpl, IScalarResult absLim, IScalarResult relAmpl, IScalarResult relLim)
        {
            m_info = info;
        	m_freq = freq;
            m_relFreq = relFreq;
            m_absAmpl = absAmpl;
            m_absLim = absLim;
            m_relAmpl = relAmpl;
            m_relLim = relLim;
            m_inactive = false;
        }
    	
    	/// <summary>
    	/// Reads and writes the Range field of the SpuriousInfo given to the constructor, so a
    	/// change shows in that object.
    	/// </summary>
    	public string Range 
    	{
    		get
    		{
    			return m_info.Range;
    		}
    		set
    		{
    			m_info.Range = value;
    		}
    	}

        public bool ViolatesLimits
        {
            get
            {
                bool ret = false;
                
                // Off, and any value outside the four named modes, leaves ret false. Example:
                // under AbsAndRel, an absolute amplitude over its limit with a relative amplitude
                // under its limit gives false; under AbsOrRel the same spur gives true.
                switch (m_limitType)
                {
                    case LimitType.AbsAndRel:
                        ret = (this.ViolatesAbsoluteLimits && this.ViolatesRelativeLimits);
                        break;
                    case LimitType.Absolute:
                    	ret = this.ViolatesAbsoluteLimits;
                    	break;
                    case LimitType.AbsOrRel:
                        ret = (this.ViolatesAbsoluteLimits || this.ViolatesRelativeLimits);
                        break;
                    case LimitType.Relative:
                        ret = this.ViolatesRelativeLimits;
                        break;
                }
                return ret;
            }
        }
        
        public bool ViolatesAbsoluteLimits
        {
        	get
        	{
        		bool ret = false;
        		
        		// An Invalid absolute amplitude counts as no violation.
        		if(m_absAmpl.Status != ResultStatus.Invalid)
        		{
	        		double spurAmp = m_absAmpl.Value;
	        		double lim = m_absLim.Value;
	        			
	                // Re-checks the mode, so this property alone is false under Relative or Off.
	                // Example: an amplitude of -40 against a limit of -50 gives true under
	                // Absolute, -60 against -50 gives false, and an exact tie is not a violation.
	                if(LimitTypeHelper.IncludesAbsolute(m_limitType))
	                    ret = (spurAmp > lim);
        		}
                		
                return ret;
        	}
        }
        
        public bool ViolatesRelativeLimits
        {
        	get
        	{
        		bool ret = false;
        		
        		// Same pattern for the relative amplitude and limit; Absolute or Off gives false
        		// here.
        		if(m_relAmpl.Status != ResultStatus.Invalid)
        		{
	        		double spurAmp = m_relAmpl.Value;
	        		double lim = m_relLim.Value;
	        			
	                if(LimitTypeHelper.IncludesRelative(m_limitType))
	                    ret = (spurAmp > lim);
        		}
                		
                return ret;
        	}        	
        }
        
        public IScalarResult Frequency
        {
            get
            {
                return m_freq;
            }
        }
        
        public IScalarResult RelativeFrequency
        {
            get
            {
                return m_relFreq;
            }
        }

        public IScalarResult PeakAbsoluteAmplitude
        {
            get
            {
                return m_absAmpl;
            }
        }
        
        public IScalarResult LimitAtPeakAbsolute
        {
        	get
        	{
        		return m_absLim;
        	}
        }
        
        public IScalarResult PeakRelativeAmplitude
        {
        	get
        	{
        		return m_relAmpl;
        	}
        }
        
        public IScalarResult LimitAtPeakRelative
        {
        	get
        	{
        		return m_relLim;
        	}
        }
        
        public bool Inactive
        {
        	get
        	{
        		return m_inactive;
        	}
        	set
        	{
        		m_inactive = value;
        	}
        }
        
        /// <summary>
        /// There is no getter, so the active mode can't be read back from this object.
        /// </summary>
        public LimitType LimitTypeSelection
        {
        	set
        	{
        		m_limitType = value;
        	}
        }

        /// <summary>
        /// Reverses the usual order so that sorting puts the strongest spur first. Example:
        /// comparing a -50 spur to a -30 spur gives 1, so -50 sorts after. Equal amplitudes give 0.
        /// </summary>
        public int CompareTo(Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.Spurious other)
        {
            if (this.PeakAbsoluteAmplitude.Value < other.PeakAbsoluteAmplitude.Value)
                return 1;
            else if (this.PeakAbsoluteAmplitude.Value > other.PeakAbsoluteAmplitude.Value)
                return -1;
            else
                return 0;
        }
    }
}
