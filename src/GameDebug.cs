/// <summary>
/// Switches the debug overlays (frame rate, debug console) on; read when they are created.
/// </summary>
public static class GameDebug
{
    public static bool UseDebug = false;
}
