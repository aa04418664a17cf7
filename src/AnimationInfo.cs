/// <summary>
/// What an effect animation's end callback is told about the animation (played by the battle on
/// a unit).
/// </summary>
public class AnimationInfo
{
}
