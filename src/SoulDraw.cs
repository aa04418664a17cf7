/*
 * Loads per-level layout rows from a CSV text resource and applies one row to a node and a line
 * image. The node gets a position; the line gets scale, position and z rotation. readData must run
 * before draw: until rows are loaded, or for an index past the last row, draw does nothing.
 * Instance finds or creates a GameObject and adds the component to it.
 */
using System.Collections.Generic;
using CommonLang.XCSV;
using CommonLang.IO;
using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D.UGUI;
using UnityEngine;
using Assets.Scripts.Setting;
public class SoulDraw : MonoBehaviour
{
    //字段
    public static bool a = false;
    //---------------------------------------------------------
    internal class SoulData
    {
        /// <summary>
        /// Columns filled by CsvParser: x, y place the node; lx, ly place the line; sx, sy scale
        /// it; rotation is degrees about z.
        /// </summary>
        public int x;
        public int y;
        public int lx;
        public int ly;
        public float sx;
        public float sy;
        public int rotation;
    }
    private List<SoulData> m_lData;
    //字段
    //---------------------------------------------------------
    private static SoulDraw _instance;
    public static SoulDraw Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject soulDarw = GameObject.Find("soulDarw");
                if (soulDarw == null)
                {
                    soulDarw = new GameObject("soulDraw");
                }
                _instance = soulDarw.AddComponent<SoulDraw>();
            }
            return _instance;
        }
    }
    //---------------------------------------------------------
    public void draw(UEImageBox line, UEFileNode node, int index)
    {
        if (m_lData == null)
        {
            return;
        }
        // Indices at or past the row count are ignored.
        if (index >= m_lData.Count)
        {
            return;
        }
        if (node != null)
        {
            node.Transform.localPosition = new Vector3(m_lData[index].x, m_lData[index].y, 0);
        }
        if (line != null)
        {
            // The z scale is set to 0, so the line image is flattened along z.
            line.Transform.localScale = new Vector3(m_lData[index].sx, m_lData[index].sy, 0);
            line.Transform.localPosition = new Vector3(m_lData[index].lx, m_lData[index].ly, 0);
            line.Transform.eulerAngles = new Vector3(0, 0, m_lData[index].rotation);
        }
    }
    private string m_sSoulPath = "/soul_{0}.lua";
    public void readData(int level)
    {
        if (m_lData != null)
        {
            m_lData.Clear();
        }
        // The path is the Lua resource path plus "textConfig/soul_{0}.lua", so level 3 reads
        // ".../textConfig/soul_3.lua".
        string t_headPath = ProjectSetting.GetLUAResPath() +"textConfig"+ m_sSoulPath;
        string t_final = string.Format(t_headPath, level);
        string t_sContent = Resource.LoadAllText(t_final);
        // The parsed list replaces the old one; the earlier Clear only empties the previous list.
        m_lData = CsvParser.LoadCSVObjectList<SoulData>(t_sContent, 0, 0);
    }
    //---------------------------------------------------------
}
