namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Interface for user filters
    /// </summary>
    public interface IUserFilters
        {
        /// <summary>
        /// User measured filter 1.
        /// </summary>
        IUserFilter UserMeasFilter1 { get;}

        /// <summary>
        /// User measured filter 2.
        /// </summary>
        IUserFilter UserMeasFilter2 { get;}

        /// <summary>
        /// User measured filter 3.
        /// </summary>
        IUserFilter UserMeasFilter3 { get;}

        /// <summary>
        /// User measured "other" filter.
        /// </summary>
        IUserFilter UserMeasFilterOther { get;}

        /// <summary>
        /// User reference filter 1.
        /// </summary>
        IUserFilter UserRefFilter1 { get;}

        /// <summary>
        /// User reference filter 2.
        /// </summary>
        IUserFilter UserRefFilter2 { get;}

        /// <summary>
        /// User reference filter 3.
        /// </summary>
        IUserFilter UserRefFilter3 { get;}

        /// <summary>
        /// User reference "other" filter.
        /// </summary>
        IUserFilter UserRefFilterOther { get;}
        }
    }
