/// <summary>
/// A unit view the zone has removed that stays in the scene a while (a body lying after death):
/// the battle updates it and disposes it when its delay (seconds) is over.
/// </summary>
public class RemovedObject
{
    public TianyuAICell removedObject;
    public float delayTime;

    public RemovedObject(TianyuAICell removedObject, float delayTime)
    {
        this.removedObject = removedObject;
        this.delayTime = delayTime;
    }
}
