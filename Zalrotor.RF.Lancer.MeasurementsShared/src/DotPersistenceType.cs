namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Dot persistence of the DPX bitmap.
    /// </summary>
    [Serializable]
    public enum DotPersistenceType
    {
        [ValueDescription("Variable")]
        Variable,
        [ValueDescription("Infinite")]
        Infinite
    }
}
