//////////////////////////////////////////////////////////////////////
//用于资源加载ID定义
//
//////////////////////////////////////////////////////////////////////
public enum RES_START_SERIAL
{
    /// <summary>
    /// Ids count up from these bases, which are 100000 apart.
    /// </summary>
    CHAR_HEAD_START     = 100000,   //人物头像ID百位是职业编码
    CHAR_CLOTHES_START  = 200000,  //人物时装ID百位是职业编码
};
