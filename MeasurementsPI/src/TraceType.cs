/// <summary>The I and the Q trace of the IQ versus time measurement.</summary>
public enum TraceType
{
    TRC_TRACE_I,
    TRC_TRACE_Q
}
