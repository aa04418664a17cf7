/// <summary>
/// The Valkyrie data DataMgr keeps for the session; nothing of it is read from C#.
/// </summary>
public class ValkyrieData
{
}
