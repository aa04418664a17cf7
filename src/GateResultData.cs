/// <summary>The result of a won dungeon that the battle sends to the server.</summary>
public class GateResultData
{
    /// <summary>Seconds from the target's showing to the win.</summary>
    public int UseTimeSec;
}
