/// <summary>The traces of the DPSA (digital phosphor spectrum) display.</summary>
public enum DPSATrace
{
    Max,
    Min,
    Avg,
    Math,
    Bitmap
}
