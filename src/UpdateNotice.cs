/// <summary>
/// Keeps the account service's version answer (kept by the version check), whose maintenance
/// and system notices the login screen shows once.
/// </summary>
public class UpdateNotice
{
    private static UpdateNotice mInstance;

    public static UpdateNotice Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new UpdateNotice();
            }
            return mInstance;
        }
    }

    /// <summary>The version check's answer (UpdateVersionMessage JSON); empty once dismissed.</summary>
    public string YHTContent = string.Empty;

    /// <summary>Set once the login screen has shown the notice.</summary>
    public bool is_show_Notice;
}
