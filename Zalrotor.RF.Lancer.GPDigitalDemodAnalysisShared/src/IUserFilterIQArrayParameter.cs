using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Interface for user filter IQ array type used in GP digital demod
    /// </summary>
    public interface IUserFilterIQArrayParameter :  IArrayParameter<UserFilterIQ>
        {
        /// <summary>
        /// Gets the I/Q lists.
        /// </summary>
        /// <param name="IList">The I list.</param>
        /// <param name="QList">The Q list.</param>
        void GetIQLists(out System.Collections.Generic.List<double> IList, out System.Collections.Generic.List<double> QList);
        /// <summary>
        /// Sets the val from IQ lists.
        /// </summary>
        /// <param name="IList">The I list.</param>
        /// <param name="QList">The Q list.</param>
        void SetValFromIQLists(System.Collections.Generic.List<double> IList, System.Collections.Generic.List<double> QList);
        }
    }
