using UnityEngine;

/// <summary>
/// The update screen's notice (scene object lua_UGUI/Updatenotice): keeps the account service's
/// version answer, whose maintenance and system notices the login screen shows once.
/// </summary>
public class UpdateNotice : MonoBehaviour
{
    public static UpdateNotice Instance { get; private set; }

    /// <summary>The version check's answer (UpdateVersionMessage JSON); empty once dismissed.</summary>
    public string YHTContent = string.Empty;

    /// <summary>Set once the login screen has shown the notice.</summary>
    public bool is_show_Notice;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
