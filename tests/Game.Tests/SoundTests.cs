using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Scripts.Setting;
using CommonAI.Zone;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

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

    // A clip asked for again while it loads rides the one load, and every waiting play runs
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

    // "bgm" and "uisound" clips are kept when the dynamic clips are cleaned.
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

    // Work queued by other threads runs on the main thread's next UpdateTask, uploads first,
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

    // A sound plays once at 0.6, flat, unless sound is off (setting 13 at 0).
    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void SoundPlaysUnlessSoundIsOff(int setting, bool plays)
    {
        ProjectSetting.SetGameSetting(13, setting);
        try
        {
            TianyuSoundManager.GetTianyuInstance().PlaySound("/res/sound/static/uisound/levelup.assetBundles", false, false);
        }
        finally
        {
            ProjectSetting.SetGameSetting(13, 1);
        }

        GameObject source = GameObject.Find("sound_Source");
        Assert.Equal(plays, source != null && source.GetComponent<AudioSource>().isPlaying && source.GetComponent<AudioSource>().volume == 0.6f);
    }

    // Positional sounds take the ten 3D sources in turn, the eleventh the first again.
    [Fact]
    public void PositionalSoundsTakeTenSourcesInTurn()
    {
        GameObject holder = new GameObject("GameGlobal", typeof(SoundUtility));
        TianyuSoundManager sound = TianyuSoundManager.GetTianyuInstance();
        sound.init3dSound();
        for (int i = 1; i <= 11; i++)
        {
            sound.Play3DSound("/res/sound/dynamic/skill/hit" + i + ".assetBundles", i, 0, 0);
        }

        AudioSource[] sources = holder.GetComponentsInChildren<AudioSource>();
        Assert.Equal(10, sources.Length);
        Assert.All(sources, s => Assert.True(s.isPlaying && s.spatialBlend == 1 && s.maxDistance == 32));
        Assert.Equal(new float[] { 11, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, sources.Select(s => s.transform.position.x));
    }

    // Background music from the zone fades the old track out over 2 s, unloads it and
    // plays the new one at 0.8; the same track again is skipped; a voice line from the zone plays
    // with the music down at 0.3; with music off a track is put in but not played.
    [Fact]
    public void BackgroundMusicFadesToTheNextTrack()
    {
        TestWorld.Fresh();
        TianyuBattle battle = TestWorld.City();
        ZoneSound("/res/sound/dynamic/bgm/i2_valley.assetBundles", 0);
        Frames(70);
        AudioSource music = GameObject.Find("BGM_Source").GetComponent<AudioSource>();
        AudioClip valley = music.clip;
        Assert.Equal("i2_valley", valley.name);

        ZoneSound("/res/sound/dynamic/bgm/i2_market.assetBundles", 0);
        Frames(30);
        Assert.Same(valley, music.clip);
        Assert.Equal(0.4f, music.volume, 1);
        Frames(31);
        Assert.True(valley == null);
        Assert.Equal("i2_market", music.clip.name);
        Assert.Equal(0.8f, music.volume);
        Assert.True(music.isPlaying);

        music.Stop();
        ZoneSound("/res/sound/dynamic/bgm/i2_market.assetBundles", 0);
        Frames(2);
        Assert.False(music.isPlaying);

        ZoneSound("/res/sound/voice/i1_hello.assetBundles", battle.Actor.ObjectID);
        AudioSource voice = GameObject.Find("Voice_Source").GetComponent<AudioSource>();
        Assert.Equal("i1_hello", voice.clip.name);
        Assert.True(voice.isPlaying);
        Assert.Equal(0.3f, music.volume);

        ProjectSetting.SetGameSetting(12, 0);
        try
        {
            ZoneSound("/res/sound/dynamic/bgm/i2_cave.assetBundles", 0);
            Frames(30);
            TianyuSoundManager.GetTianyuInstance().ResumeBGM();
        }
        finally
        {
            ProjectSetting.SetGameSetting(12, 1);
        }
        Assert.Equal("i2_cave", music.clip.name);
        Assert.False(music.isPlaying);
    }

    static void ZoneSound(string file, uint unit)
    {
        GameServer.Zone().Post(new PlaySoundEvent { filename = file, objid = unit });
        GameServer.PushZone();
        Frames(2);
    }
}
