// Stand-in for the maker's base library CommonLang (CommonLang.Protocol); see README.
namespace CommonLang.Protocol
{
    /// <summary>
    /// What a zone layer hands its listeners: events and other messages.
    /// </summary>
    public interface IMessage
    {
    }
}
