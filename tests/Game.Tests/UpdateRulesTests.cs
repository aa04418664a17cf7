using System.IO;
using Assets.Scripts.Setting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpdateRulesTests
{
    readonly UpdateUI mUpdate;

    public UpdateRulesTests()
    {
        TestWorld.Fresh();
        new GameObject("GameGlobal").AddComponent<GameGlobal>();
        TestWorld.UiRoot();
        GameObject screen = GameObject.Find("UpdateUI");
        mUpdate = screen.AddComponent<UpdateUI>();
        mUpdate.bg2 = new GameObject("bg2").AddComponent<Image>();
        mUpdate.CurVersion = new GameObject("CurVersion").AddComponent<Text>();
        mUpdate.NextVersion = new GameObject("NextVersion").AddComponent<Text>();
        mUpdate.InitURL();
        Directory.CreateDirectory(ProjectSetting.StorageFolder + UpdateUI.UPDATE_SAVE_PATH);
    }

    // The packs to fetch are all with a negative chapter, else those of chapters up to it
    // (the CDN lists three 289-byte packs of chapters 0, 1 and 2).
    [Theory]
    [InlineData(-1, 867)]
    [InlineData(0, 289)]
    [InlineData(1, 578)]
    public void BytesToFetchFollowTheChapter(int chapter, long bytes)
    {
        UpdateUI.chapterIndex = chapter;

        Assert.Equal(bytes, UpdateUI.CheckNeedUpdate(mUpdate.mVersionUrl));
    }

    // The background download fetches every chapter, whatever the start chapter.
    [Fact]
    public void BackgroundDownloadCountsEveryChapter()
    {
        UpdateUI.chapterIndex = 0;

        Assert.Equal(867, InnerUpdateUI.Instance.CheckNeedUpdate(mUpdate.mVersionUrl));
    }

    // A chapter asked for is new when past the current one, or -1 (all) unless all is had.
    [Theory]
    [InlineData(2, 3, 3)]
    [InlineData(2, -1, -1)]
    [InlineData(3, 2, 3)]
    [InlineData(-1, 3, -1)]
    public void ChapterIsTakenWhenNew(int current, int asked, int after)
    {
        UpdateUI.chapterIndex = current;
        PlayerPrefs.SetInt("chapterIndex", current);

        mUpdate.CheckChapter(asked);

        Assert.Equal(after, UpdateUI.chapterIndex);
        Assert.Equal(after, PlayerPrefs.GetInt("chapterIndex"));
    }

    // The next version shown is read from the saved pack list: "…\x_abcd12345678.y …" gives
    // 12345678, an empty list 1.0.0.
    [Theory]
    [InlineData("res\\base_pack20240101.mpq.z 289 0\nres\\wild_pack20240102.mpq.z 289 2", "20240102")]
    [InlineData("", "1.0.0")]
    public void NextVersionComesFromThePackList(string list, string version)
    {
        File.WriteAllText(ProjectSetting.StorageFolder + UpdateUI.UPDATE_SAVE_PATH + ProjectSetting.UPDATE_FILE_NAME, list);

        mUpdate.Start_Updater(mUpdate.mUpdateUrl);
        UnityHost.Frame();

        Assert.Equal(version, ProjectSetting.UPDATE_RES_VERSION);
        Assert.EndsWith(version, mUpdate.NextVersion.text);
    }
}
