namespace Zalrotor.RF.RSA.HI
{
    using Zalrotor.RF.Lancer;

    /// <summary>This control is instantiated in the form designer and then we supply the mode/action
    /// association</summary>
    public class ColorSchemeControl : EnumControl<ColorSchemeSelection>
    {
    }
}
