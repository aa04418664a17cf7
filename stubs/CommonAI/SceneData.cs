// Stand-in for the maker's zone engine (CommonAI.Zone.ZoneEditor): the scene data made in the
// maker's zone editor (regions, points, units, decorations, the game's scene properties) and
// DataRoot, which reads the templates and the scenes from the data folder; see README.
// Scene files: Assets/Resources/data/scenes/<id>.xml (format at the top of 10001.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CommonAI.Zone.ZoneEditor
{
    /// <summary>Anything placed in a scene: a name, a position and the editor's free attributes.</summary>
    public class SceneObjectData
    {
        public string Name;
        public float X;
        public float Y;
        public string[] Attributes;
    }

    /// <summary>What a region does (start point of a force, transport ...).</summary>
    public class RegionAbilityData
    {
    }

    /// <summary>Where the units of a force start (&lt;start force="0"/&gt;).</summary>
    public class StartRegionAbilityData : RegionAbilityData
    {
        public int Force;
    }

    /// <summary>Entering the region moves the player to another scene (&lt;transport nextSceneID="..."/&gt;).</summary>
    public class SceneTransportAbilityData : RegionAbilityData
    {
        public int NextSceneID;
    }

    /// <summary>Entering the region moves the unit to another region of the scene (&lt;unitTransport/&gt;).</summary>
    public class UnitTransportAbilityData : RegionAbilityData
    {
    }

    /// <summary>A rectangle of the scene, X/Y its centre, W/H its size.</summary>
    public class RegionData : SceneObjectData
    {
        public float W;
        public float H;
        public bool Enable = true;
        public List<RegionAbilityData> Abilities = new List<RegionAbilityData>();
    }

    public class PointData : SceneObjectData
    {
    }

    /// <summary>A unit placed in the scene by the editor.</summary>
    public class UnitData : SceneObjectData
    {
        public int UnitTemplateID;
        public float Direction;
        public int Force = 1;
        public int Level = 1;
    }

    /// <summary>A piece of scenery the zone can switch on and off (a gate, a wall ...).</summary>
    public class DecorationData : SceneObjectData
    {
        public float W;
        public float H;
        public bool Enable = true;
    }

    public class SceneData
    {
        public int ID;
        public int TemplateID;
        public string Name;
        public float TotalTimeLimitSEC;
        public ZoneInfo Terrain = new ZoneInfo();
        /// <summary>The game's scene properties (made by the TemplateFactory).</summary>
        public object Properties;
        public List<RegionData> Regions = new List<RegionData>();
        public List<PointData> Points = new List<PointData>();
        public List<UnitData> Units = new List<UnitData>();
        public List<DecorationData> Decorations = new List<DecorationData>();

        /// <summary>The region that starts the units of a force, or null.</summary>
        public RegionData GetStartRegion(int force)
        {
            foreach (RegionData r in Regions)
            {
                foreach (RegionAbilityData a in r.Abilities)
                {
                    StartRegionAbilityData s = a as StartRegionAbilityData;
                    if (s != null && s.Force == force)
                    {
                        return r;
                    }
                }
            }
            return null;
        }

        /// <summary>Reads a scene file; the factory makes the game's scene properties and region abilities.</summary>
        public static SceneData Load(string path, TemplateFactory factory)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            SceneData scene = new SceneData();
            scene.ID = int.Parse(root.GetAttribute("id"));
            scene.TemplateID = root.HasAttribute("templateID") ? int.Parse(root.GetAttribute("templateID")) : scene.ID;
            scene.Name = root.GetAttribute("name");
            if (root.HasAttribute("totalTimeLimitSEC"))
            {
                scene.TotalTimeLimitSEC = float.Parse(root.GetAttribute("totalTimeLimitSEC"), System.Globalization.CultureInfo.InvariantCulture);
            }
            scene.Properties = TemplateManager.FillProperties(factory.CreateSceneProperties(), root);
            foreach (XmlNode n in root.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null)
                {
                    continue;
                }
                switch (e.Name)
                {
                    case "terrain":
                        XmlFields.Fill(scene.Terrain, e);
                        break;
                    case "region":
                        RegionData r = new RegionData();
                        foreach (XmlNode an in e.ChildNodes)
                        {
                            XmlElement a = an as XmlElement;
                            RegionAbilityData ability = a == null ? null : CreateAbility(a.Name, factory);
                            if (ability != null)
                            {
                                r.Abilities.Add(XmlFields.Fill(ability, a));
                            }
                        }
                        scene.Regions.Add(XmlFields.Fill(r, e));
                        break;
                    case "point":
                        scene.Points.Add(XmlFields.Fill(new PointData(), e));
                        break;
                    case "unit":
                        scene.Units.Add(XmlFields.Fill(new UnitData(), e));
                        break;
                    case "decoration":
                        scene.Decorations.Add(XmlFields.Fill(new DecorationData(), e));
                        break;
                }
            }
            return scene;
        }

        private static RegionAbilityData CreateAbility(string name, TemplateFactory factory)
        {
            switch (name)
            {
                case "start":
                    return new StartRegionAbilityData();
                case "transport":
                    return new SceneTransportAbilityData();
                case "unitTransport":
                    return new UnitTransportAbilityData();
            }
            return factory.CreateRegionAbility(name);
        }
    }

    /// <summary>
    /// The zone data of the game: the templates (data/templates.xml) and the scenes
    /// (data/scenes/&lt;id&gt;.xml) under a data folder, by default Assets/Resources/data beside the
    /// program. The game's plug-in (a TemplateFactory) makes its property objects.
    /// </summary>
    public class DataRoot
    {
        private readonly Dictionary<int, SceneData> mScenes = new Dictionary<int, SceneData>();

        public string Folder { get; private set; }
        public TemplateManager Templates { get; private set; }

        public static string DefaultFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "data"); }
        }

        public DataRoot(TemplateFactory factory, string folder = null)
        {
            Folder = folder ?? DefaultFolder;
            Templates = new TemplateManager(factory);
            Templates.Load(Path.Combine(Folder, "templates.xml"));
        }

        /// <summary>
        /// The scene of that ID, or null when there is no such file. cached: a copy read once and
        /// shared (for reading only); otherwise a fresh copy the caller may change (a zone built from
        /// it). The other two flags are kept for the callers: there is no terrain or resource list to
        /// load here.
        /// </summary>
        public SceneData LoadScene(int sceneId, bool cached = true, bool loadTerrain = false, bool loadProperties = true)
        {
            if (cached)
            {
                lock (mScenes)
                {
                    SceneData scene;
                    if (!mScenes.TryGetValue(sceneId, out scene))
                    {
                        scene = ReadScene(sceneId);
                        if (scene != null)
                        {
                            mScenes[sceneId] = scene;
                        }
                    }
                    return scene;
                }
            }
            return ReadScene(sceneId);
        }

        private SceneData ReadScene(int sceneId)
        {
            string path = Path.Combine(Folder, "scenes", sceneId + ".xml");
            return File.Exists(path) ? SceneData.Load(path, Templates.Factory) : null;
        }
    }
}
