/*
 * Declares two methods that each take a caller-supplied block, one for CCDF results and one for
 * Gaussian reference results.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public interface ICCDFResults
    {
        void GetCCDFResults(CCDFResultsBlk results);
        void GetGaussRefResults(CCDFGaussRefBlk results);
    }
}
