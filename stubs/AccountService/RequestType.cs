// Stand-in for the account service's request types (proto.platform); see README.
namespace proto.platform
{
    /// <summary>The "type" field of a form posted to the account service.</summary>
    public enum RequestType
    {
        REGISTER = 1,
        LOGIN = 2,
        ExchangeActivationCode = 3,
        CheckVersion = 4,
    }
}
