/// <summary>The analog demodulation measurements.</summary>
public enum GPAnalogDemodMeas
{
    AM,
    FM,
    PM
}
