/// <summary>
/// Maps app ids to build checks. Each isX method compares SdkController.Instance.GetAppID() with
/// one literal that equals an Appid value (93, 94, 96, 97, 98 or 99). In test Android builds the
/// result therefore comes from the streaming config. Appid_Max follows 99 and so equals 100.
/// </summary>
public static class VersionController
{
  public enum Appid
  {
    Appid_Taiwan = 93,
    Appid_Quavinor_En = 94,
    Appid_Welbevia = 96,
    Appid_Quavinor_Ch = 97,
    Appid_Vn = 98,
    Appid_Korea = 99,
    Appid_Max,
  }



  public static bool isWelbevia()
  {
    if (SdkController.Instance.GetAppID() == 96)
    {
      return true;
    }

    return false;
  }


  public static bool isTaiwan()
  {
    if (SdkController.Instance.GetAppID() == 93)
    {
      return true;
    }
    return false;
  }

  public static bool isQuavinorEn()
  {
    if (SdkController.Instance.GetAppID() == 94)
    {
      return true;
    }
    return false;
  }

  public static bool isQuavinorCn()
  {
    if (SdkController.Instance.GetAppID() == 97)
    {
      return true;
    }
    return false;
  }

  public static bool isKorea()
  {
    if (SdkController.Instance.GetAppID() == 99)
    {
      return true;
    }
    return false;
  }


  public static bool isVn()
  {
    if (SdkController.Instance.GetAppID() == 98)
    {
      return true;
    }
    return false;
  }
  

}
