using SDK;

/// <summary>
/// The login steps LoginController reports to the platform kit, as SDKExtraGameData types.
/// </summary>
public static class SDKEvent
{
    /// <summary>Sent with the version answer; the name field carries the quick-registration flag.</summary>
    public const int SDKCreateRole = SDKExtraGameData.TYPE_CREATE_ROLE;
    /// <summary>The player pressed enter: loading the game begins.</summary>
    public const int SDKStartGame = SDKExtraGameData.TYPE_LOAD_START;
    public const int SDKEnterGame = SDKExtraGameData.TYPE_ENTER_GAME;
    /// <summary>The battle scene has finished loading.</summary>
    public const int SDKStartLoadLevel = SDKExtraGameData.TYPE_LOAD_FINISH;
}
