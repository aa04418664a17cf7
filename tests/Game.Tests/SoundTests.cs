using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class SoundTests
{
    public SoundTests()
    {
        TestWorld.Fresh();
        TianyuSoundManager.GetTianyuInstance().CleanResourceMap(true, true);
        VoiceDataManger.UpdateTask();
    }

    static AudioClip VoiceClip()
    {
        return GameObject.Find("Voice_Source").GetComponent<AudioSource>().clip;
    }

    // I3: a clip asked for again while it loads rides the one load, and every waiting play runs
    // when it arrives.
    [Fact]
    public void RequestsWhileLoadingShareOneLoad()
    {
        TianyuSoundManager sound = TianyuSoundManager.GetTianyuInstance();
        string name = "/res/sound/dynamic/skill/hit1.assetBundles";
        sound.PlaySound(name, true, true);
        sound.PlaySound(name, true, true);
        sound.PlayVoice(name);
        Assert.Null(GameObject.Find("Voice_Source"));

        UnityHost.Frame();

        Assert.Equal("hit1", VoiceClip().name);
        Assert.True(GameObject.Find("Voice_Source").GetComponent<AudioSource>().isPlaying);
    }

    // I3: "bgm" and "uisound" clips are kept when the dynamic clips are cleaned.
    [Theory]
    [InlineData("/res/sound/static/uisound/click1.assetBundles", "click1")]
    [InlineData("/res/sound/dynamic/bgm/town1.assetBundles", "town1")]
    public void StaticClipsOutliveTheDynamicClean(string kept, string keptClip)
    {
        TianyuSoundManager sound = TianyuSoundManager.GetTianyuInstance();
        string dropped = "/res/sound/dynamic/skill/hit2.assetBundles";
        sound.PlaySound(dropped, true, true);
        sound.PlaySound(kept, true, true);

        sound.CleanResourceMap(true, false);
        sound.PlayVoice(dropped);
        Assert.Equal("hit2", VoiceClip().name);
        sound.PlayVoice(kept);
        Assert.True(VoiceClip() == null);

        UnityHost.Frame();
        Assert.Equal(keptClip, VoiceClip().name);
    }

    // I9: work queued by other threads runs on the main thread's next UpdateTask, uploads first,
    // and only once.
    [Fact]
    public void QueuedWorkRunsOnTheMainThreadOnce()
    {
        List<string> ran = new List<string>();
        int mainThread = Thread.CurrentThread.ManagedThreadId;
        Thread worker = new Thread(() =>
        {
            VoiceDataManger.AddDownTask(new VoiceDataManger.QueueDownTask
            {
                action = data => ran.Add("down" + data.Length + (Thread.CurrentThread.ManagedThreadId == mainThread)),
                data = new byte[3],
            });
            VoiceDataManger.AddTask(new VoiceDataManger.QueueTask
            {
                action = data => ran.Add("up" + data + (Thread.CurrentThread.ManagedThreadId == mainThread)),
                data = "7",
            });
        });
        worker.Start();
        worker.Join();
        Assert.Empty(ran);

        VoiceDataManger.UpdateTask();
        VoiceDataManger.UpdateTask();

        Assert.Equal(new[] { "up7True", "down3True" }, ran);
    }
}
