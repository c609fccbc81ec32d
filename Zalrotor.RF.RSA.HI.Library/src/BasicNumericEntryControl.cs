namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The numeric entry used as the in-place cell editor of the table editors.
    /// </summary>
    public class BasicNumericEntryControl : NumericEntryControl
    {
    }
}
