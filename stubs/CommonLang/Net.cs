// Stand-in for the maker's base library CommonLang (CommonLang.Net); see README.
namespace CommonLang.Net
{
    public static class IPUtil
    {
        /// <summary>
        /// Set at start-up to take host addresses as given, without looking for an IPv6 form.
        /// </summary>
        public static bool IgnoreCheckIPv6 { get; set; }
    }
}
