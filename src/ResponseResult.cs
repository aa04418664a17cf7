/// <summary>
/// How an HTTP request to the account service ended.
/// </summary>
public enum ResponseResult
{
    OK = 0,
    Error = 1,
    TimeOut = 2,
}
