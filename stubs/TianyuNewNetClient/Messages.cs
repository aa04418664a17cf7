// Stand-in for the account service's reply messages (TianyuNewNetClient); see README.
namespace TianyuNewNetClient
{
    /// <summary>
    /// Server list reply. srvList holds "f0,...,f18|..." entries (see ServerList.cs); rolebasic
    /// holds "zoneId,base64(JSON {loginInfo:[{id,count}]})|..." own-role counts.
    /// </summary>
    public class SrvListMessage
    {
        public int status;
        public string message;
        public string srvList;
        public string rolebasic;
    }

    /// <summary>Version check reply.</summary>
    public class UpdateVersionMessage
    {
        public int status;
        public string message;
        public int isupdate;
        public string updateurl;
        public string cdnUrl;
        public int restype;
        public int isQuickReg;
        public int repair_notice_state;
        public string repair_content;
        public int sys_notice_state;
        public string sys_content;
    }
}
