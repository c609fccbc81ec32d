namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Picker for the image file format.
    /// </summary>
    public class PictureFormatControl : EnumControl<ImageFileFormat>
    {
        public PictureFormatControl()
        {
        }
    }
}
