using LitJson;

/// <summary>
/// Reads the account service's JSON replies into the message classes (public fields by name).
/// </summary>
public static class TianyuHttpMsgUtils
{
    /// <summary>The message in json, or null when the text is empty or is not such a message.</summary>
    public static T ParseJsonString<T>(string json) where T : class
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            return JsonMapper.ToObject<T>(json);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
