using System;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The pi file syntax requires not only text PIs for PI.Parameters.StatusRegister
    /// but also Localized_Text so the hundreds of registers are delineated here, even though
    /// to date no localization.
    /// </summary>
    [Serializable()]
    public enum PIStatusRegister
    {
        /// <summary>
        /// Each register needs an entry for the pi file; None marks no register.
        /// </summary>
        None = 0,
        QuestionableRegister = 1,
        OperationRegister = 2,
        StandardEventRegister = 3,
        StatusByteRegister = 4,
        WindowsRegister = 5,
        /// <summary>
        /// The fourteen summary registers run 0 through 13 on consecutive values; new registers
        /// append after QuestionableIntRegister.
        /// </summary>
        WindowsSummaryRegister0 = 6,
        WindowsSummaryRegister1 = 7,
        WindowsSummaryRegister2 = 8,
        WindowsSummaryRegister3 = 9,
        WindowsSummaryRegister4 = 10,
        WindowsSummaryRegister5 = 11,
        WindowsSummaryRegister6 = 12,
        WindowsSummaryRegister7 = 13,
        WindowsSummaryRegister8 = 14,
        WindowsSummaryRegister9 = 15,
        WindowsSummaryRegister10 = 16,
        WindowsSummaryRegister11 = 17,
        WindowsSummaryRegister12 = 18,
        WindowsSummaryRegister13 = 19,
        QuestionableFreqRegister = 20,
        QuestionablePowerRegister = 21,
        QuestionableTempRegister = 22,
        QuestionableCalRegister = 23,
        QuestionableIntRegister = 24
    }
}
