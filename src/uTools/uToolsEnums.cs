/*
 * Tween looping, play direction and pointer-event triggers; PlayDirection uses -1, 0 and 1, with
 * Toggle as zero.
 */
namespace uTools
{
    public enum LoopStyle
    {
        Once = 0,
        Loop = 1,
        PingPong = 2,
    }

    public enum PlayDirection
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    public enum Trigger
    {
        OnPointerEnter = 0,
        OnPointerDown = 1,
        OnPointerClick = 2,
        OnPointerUp = 3,
        OnPointerExit = 4,
    }
}
