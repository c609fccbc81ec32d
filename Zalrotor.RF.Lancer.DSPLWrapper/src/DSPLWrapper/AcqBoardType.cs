/*
 * Declares three enums: the acquisition board kind, how carrier amplitude is detected, and the
 * result codes CCDF setup returns. NarrowBandBoard is 0, so a default AcqBoardType value means the
 * narrow-band board.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
public enum AcqBoardType
    {
        WideBandBoard = 1,
        NarrowBandBoard = 0
    }

    public enum CarrierAmpDetect
    {
        Average,
        Median
    }

    public enum DSPLCcdfSetupReturn
    {
        DSPLWrapperFail = 0x1f75,
        ErrorCCDFNotSufficientAcqBW = 0x1f74,
        DSPLSuccess = 0
    }
}
