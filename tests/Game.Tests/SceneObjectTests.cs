using System;
using System.Collections.Generic;
using CommonAIClient.Unity.Battle;
using TianyuCommon.Plugins;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>Scene objects (hit flash, lights, path camera, scene animations), the UI preview model and
/// the Lua enum tables.</summary>
public class SceneObjectTests
{
    public SceneObjectTests()
    {
        TestWorld.Fresh();
    }

    /// <summary>An object of the scene as a scene file holds it: built inactive, its scripts woken when
    /// it is activated.</summary>
    static GameObject SceneObject(string name, Action<GameObject> build)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        build(go);
        go.SetActive(true);
        return go;
    }

    static long LuaNumber(KeraLua.Lua lua, string path)
    {
        lua.DoString("return " + path);
        long value = lua.ToInteger(-1);
        lua.Pop(1);
        return value;
    }

    // The PublicConst enums register as nested Lua tables of name = number, leaving the stack
    // as it was.
    [Fact]
    public void EnumsRegisterAsLuaTables()
    {
        using (KeraLua.Lua lua = new KeraLua.Lua())
        {
            Lua_PublicConst_FingerLayer.reg(lua.Handle);
            Lua_PublicConst_LayerSetting.reg(lua.Handle);
            Lua_PublicConst_SceneType.reg(lua.Handle);

            Assert.Equal(0, lua.GetTop());
            Assert.Equal(30, LuaNumber(lua, "PublicConst.FingerLayer.Rocker"));
            Assert.Equal(14, LuaNumber(lua, "PublicConst.LayerSetting.STAGE_NAV"));
            Assert.Equal(2, LuaNumber(lua, "PublicConst.SceneType.MainCity"));
            Assert.Equal(401, LuaNumber(lua, "PublicConst.SceneType.Local_TeamReplay"));
        }
    }

    // The map's scene animations play by index; an index past the list is ignored.
    [Theory]
    [InlineData(1, 1)]
    [InlineData(2, -1)]
    public void SceneAnimationPlaysByIndex(int index, int played)
    {
        Animation[] animations = new Animation[2];
        GameObject map = SceneObject("map", go =>
        {
            SceneAnimation scene = go.AddComponent<SceneAnimation>();
            scene.Animations = new List<Animation>();
            for (int i = 0; i < 2; i++)
            {
                animations[i] = new GameObject("door" + i).AddComponent<Animation>();
                animations[i].clip = new AnimationClip();
                scene.Animations.Add(animations[i]);
            }
        });
        SceneAnimationMgr.Instance.InitObj(map);

        SceneAnimationMgr.Instance.DoAnimation(index);

        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(i == played, animations[i].isPlaying);
        }
    }

    // The flash raises "_FlashAmount" on every renderer below at its speed up to its top, then
    // puts it back to 0.
    [Fact]
    public void FlashRisesThenResets()
    {
        Renderer body = null;
        Renderer weapon = null;
        Blink blink = SceneObject("monster", go =>
        {
            body = go.AddComponent<MeshRenderer>();
            GameObject hand = new GameObject("hand");
            hand.transform.SetParent(go.transform);
            weapon = hand.AddComponent<MeshRenderer>();
            go.AddComponent<Blink>();
        }).GetComponent<Blink>();
        Frames(1);

        blink.BlinkNow();
        Frames(3);
        Assert.True(blink.IsBlink);
        Assert.Equal(3 * blink.speed / 30f, weapon.material.GetFloat("_FlashAmount"), 4);
        Frames(5);

        Assert.False(blink.IsBlink);
        Assert.Equal(0f, body.material.GetFloat("_FlashAmount"));
        Assert.Equal(0f, weapon.material.GetFloat("_FlashAmount"));
    }

    // A scene light casts hard shadows only when asked to, and is listed while it lives.
    [Theory]
    [InlineData(true, LightShadows.Hard)]
    [InlineData(false, LightShadows.None)]
    public void SceneLightShadowsAndList(bool shadow, LightShadows shadows)
    {
        GameObject lamp = SceneObject("lamp", go =>
        {
            go.AddComponent<Light>();
            go.AddComponent<LightControl>().EnableShadow = shadow;
        });
        Light light = lamp.GetComponent<Light>();

        Assert.Equal(shadows, light.shadows);
        Assert.Contains(light, LightControl.AllSceneLight);
        UnityEngine.Object.Destroy(lamp);
        Frames(1);
        Assert.DoesNotContain(light, LightControl.AllSceneLight);
    }

    // The path camera waits its delay at the start of its path, then runs along it in its time,
    // looking at the look path.
    [Fact]
    public void PathCameraRunsAlongItsPath()
    {
        Transform[] Path(float z, float x0, float x1)
        {
            Transform a = new GameObject("a").transform;
            Transform b = new GameObject("b").transform;
            a.position = new Vector3(x0, 0, z);
            b.position = new Vector3(x1, 0, z);
            return new[] { a, b };
        }
        cameraPath path = SceneObject("dreamCamera", go =>
        {
            cameraPath p = go.AddComponent<cameraPath>();
            p.movePath = Path(0, 0, 10);
            p.lookPath = Path(20, 0, 10);
            p.lookTarget = new GameObject("target").transform;
            p.runTime = 1;
            p.delayTime = 0.5f;
        }).GetComponent<cameraPath>();

        Frames(10);
        Assert.Equal(0f, path.transform.position.x, 3);
        Frames(60);

        Assert.Equal(new Vector3(10, 0, 0), path.transform.position);
        Assert.Equal(new Vector3(10, 0, 20), path.lookTarget.position);
        Assert.Equal(0f, (path.transform.rotation * new Vector3(0, 0, 1)).x, 3);
    }

    static List<TianyuAvatarInfo> Looks(int outfit)
    {
        return new List<TianyuAvatarInfo>
        {
            new TianyuAvatarInfo { PartTag = TianyuAvatarInfo.TianyuAvatar.Clothes, FileName = "/res/unit/role_0_1_3_" + outfit + ".assetbundles", DefaultName = "#5a3825" },
            new TianyuAvatarInfo { PartTag = TianyuAvatarInfo.TianyuAvatar.Face, FileName = "/res/unit/role_0_1_1_1.assetbundles" },
            new TianyuAvatarInfo { PartTag = TianyuAvatarInfo.TianyuAvatar.Weapon, FileName = "/res/unit/role_0_1_2_1.assetbundles" },
        };
    }

    // A preview loads its body, then one part at a time, then loops its idle and calls back.
    [Fact]
    public void PreviewLoadsBodyThenOnePartAtATime()
    {
        new GameObject("GameGlobal").AddComponent<GameGlobal>();
        UIUnit unit = null;
        UIUnitMgr.Instance.LoadAvatar("7", 3, Looks(1), (go, data) => unit = (UIUnit)data);
        List<string> loaded = new List<string>();

        for (int i = 0; i < 4; i++)
        {
            UnityHost.Frame();
            RenderUnit body = null;
            UIUnitMgr.Instance.LoadAvatar("7", 3, null, (go, data) => body = ((UIUnit)data).RUnit);
            RenderUnit face = (RenderUnit)body.GetPart("face_buff");
            RenderUnit weapon = (RenderUnit)body.GetPart("rhand_buff");
            loaded.Add((body.Model != null) + "," + (face != null && face.Model != null) + "," + (weapon != null && weapon.Model != null));
        }

        Assert.Equal(new[] { "True,False,False", "True,True,False", "True,True,True", "True,True,True" }, loaded);
        Assert.Equal("n_idle", unit.RUnit.CurrentAnim);
        Assert.Equal(WrapMode.Loop, unit.RUnit.CurrentWrapMode);
        Assert.Equal("#5a3825", unit.RUnit.MatColor);
    }

    // A newer load of the same preview tells the earlier caller it was replaced.
    [Fact]
    public void NewerLoadReplacesTheEarlier()
    {
        new GameObject("GameGlobal").AddComponent<GameGlobal>();
        List<string> answers = new List<string>();
        UIUnitMgr.Instance.LoadAvatar("8", 1, Looks(1), (go, data) => answers.Add("first " + (go != null)));

        UIUnitMgr.Instance.LoadAvatar("8", 1, Looks(2), (go, data) => answers.Add("second " + ((UIUnit)data).RUnit.Model.name));
        Frames(5);

        Assert.Equal(new[] { "first False", "second role_0_1_3_2(Clone)" }, answers);
    }

    // A buff's effect is bound to the preview once, however often it is added, and removed.
    [Fact]
    public void BuffEffectBindsOnce()
    {
        new GameObject("GameGlobal").AddComponent<GameGlobal>();
        TianyuBattleSystem.InitInstance(true);
        UIUnit unit = null;
        UIUnitMgr.Instance.LoadAvatar("9", 1, Looks(1), (go, data) => unit = (UIUnit)data);
        Frames(4);

        unit.AddBuff(10006);
        DisplayCell effect = unit.RUnit.GetPart("10006");
        unit.AddBuff(10006);
        Frames(2);

        Assert.NotNull(effect);
        Assert.Same(effect, unit.RUnit.GetPart("10006"));
        Assert.NotNull(((RenderUnit)effect).Model);
        unit.RemoveBuff(10006);
        Assert.Null(unit.RUnit.GetPart("10006"));
    }
}
