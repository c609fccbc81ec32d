namespace Zalrotor.RF.RSA.HI
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// This control is instantiated in the form designer and then we supply the mode/action
    /// association
    /// </summary>
    public class PictureModeControl : EnumControl<ImageFileFormat>
    {
    }
}
