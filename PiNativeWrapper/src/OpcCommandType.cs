/// <summary>Which commands an operation-complete signal covers.</summary>
public enum OpcCommandType
{
    AllCommands = -1
}
