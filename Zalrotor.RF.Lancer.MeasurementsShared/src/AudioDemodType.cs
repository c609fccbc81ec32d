/*
 * Chooses AM or FM audio demodulation; each ValueDescription holds the name shown for its value.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Audio demodulation type.
    /// </summary>
    [Serializable]
    public enum AudioDemodType
    {
        [ValueDescription("AM")]
        AM,
        [ValueDescription("FM")]
        FM
    }
}
