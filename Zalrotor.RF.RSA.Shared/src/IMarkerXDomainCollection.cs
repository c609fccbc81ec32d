/*
 * Enumerable set of marker x domains, indexed by domain description, with a Count.
 */
using System.Collections;    

namespace Zalrotor.RF.RSA.Shared
{
    public interface IMarkerXDomainCollection : IEnumerable
    {
        IMarkerXDomain this[IXDomainDescription domain] { get; }
        int Count { get; }
    }
}
