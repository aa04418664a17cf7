// Stand-in for the maker's zone engine (CommonAI.Zone): the unit, skill, spell, buff and item
// templates and the TemplateManager that reads them from the data file; see README.
// Data file: Assets/Resources/data/templates.xml (format at its top). Each template element's
// attributes fill the template's fields by name; a child <properties> element fills the game's
// plug-in properties (made by the TemplateFactory) the same way, nested elements filling nested
// objects and repeated elements filling lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace CommonAI.Zone
{
    /// <summary>The game's plug-in data of a template (its "properties"); cloned with the template.</summary>
    public interface IUnitProperties : ICloneable
    {
    }

    /// <summary>Makes the game's plug-in property objects; the game's zone plug-in derives from it.</summary>
    public class TemplateFactory
    {
        public virtual object CreateUnitProperties() { return null; }
        public virtual object CreateSkillProperties() { return null; }
        public virtual object CreateBuffProperties() { return null; }
        public virtual object CreateItemProperties() { return null; }
        public virtual object CreateSceneProperties() { return null; }
        /// <summary>A region ability of the game's own (a child element of a scene's region), or null.</summary>
        public virtual ZoneEditor.RegionAbilityData CreateRegionAbility(string name) { return null; }
        /// <summary>The game's extra settings (the &lt;config&gt; element of the data file).</summary>
        public virtual object CreateExtConfig() { return null; }
        /// <summary>What clients see of a unit placed with none given (its name, level, looks), or null.</summary>
        public virtual object CreateUnitVisibleInfo(UnitInfo info, int level) { return null; }
    }

    /// <summary>Fills public fields of an object from an XML element's attributes and children.</summary>
    public static class XmlFields
    {
        public static T Fill<T>(T obj, XmlElement e)
        {
            if (obj == null || e == null)
            {
                return obj;
            }
            Type type = obj.GetType();
            foreach (XmlAttribute a in e.Attributes)
            {
                FieldInfo f = type.GetField(a.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (f != null)
                {
                    f.SetValue(obj, Parse(f.FieldType, a.Value));
                }
            }
            foreach (XmlNode n in e.ChildNodes)
            {
                XmlElement c = n as XmlElement;
                // <properties> is the game's plug-in part: the template's reader fills it apart.
                FieldInfo f = c == null || c.Name == "properties" ? null : type.GetField(c.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (f == null)
                {
                    continue;
                }
                if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType)
                {
                    IList list = (IList)f.GetValue(obj);
                    if (list == null)
                    {
                        list = (IList)Activator.CreateInstance(f.FieldType);
                        f.SetValue(obj, list);
                    }
                    Type item = f.FieldType.GetGenericArguments()[0];
                    list.Add(IsPlain(item) ? Parse(item, c.InnerText) : Fill(Activator.CreateInstance(item), c));
                }
                else if (IsPlain(f.FieldType))
                {
                    f.SetValue(obj, Parse(f.FieldType, c.InnerText));
                }
                else
                {
                    f.SetValue(obj, Fill(f.GetValue(obj) ?? Activator.CreateInstance(f.FieldType), c));
                }
            }
            return obj;
        }

        private static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(string[]);
        }

        private static object Parse(Type t, string s)
        {
            if (t == typeof(string))
            {
                return s;
            }
            if (t == typeof(string[]))
            {
                return s.Split(',');
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, s, true);
            }
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        /// <summary>A field-by-field copy: lists and nested objects are copied, strings and values shared.</summary>
        public static object DeepCopy(object obj)
        {
            if (obj == null || IsPlain(obj.GetType()))
            {
                return obj;
            }
            if (obj is IList source)
            {
                IList list = (IList)Activator.CreateInstance(obj.GetType());
                foreach (object o in source)
                {
                    list.Add(DeepCopy(o));
                }
                return list;
            }
            object copy = Activator.CreateInstance(obj.GetType());
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                f.SetValue(copy, DeepCopy(f.GetValue(obj)));
            }
            return copy;
        }
    }

    /// <summary>An effect a template or event launches: a model/particle file bound to a unit part or placed in the scene.</summary>
    public class LaunchEffect
    {
        public string Name;
        public bool BindBody;
        public string BindPartName;
    }

    /// <summary>A skill a unit template can launch.</summary>
    public class LaunchSkill
    {
        public int SkillID;
    }

    public class UnitInfo : ICloneable
    {
        public enum UnitType
        {
            ACTOR,
            Playable,
            NPC,
            Monster,
            AGENT,
            Trigger,
            Building,
            Summon,
            Pet,
        }

        public int ID;
        public string Name;
        public string FileName;
        public UnitType UType = UnitType.Monster;
        public float BodySize = 0.5f;
        public float BodyHeight = 2f;
        public float MoveSpeedSEC = 5f;
        public int MaxHP = 100;
        public int MaxMP = 100;
        public int Level = 1;
        public bool IsTurnable = true;
        public LaunchEffect SpawnEffect;
        public LaunchSkill BaseSkillID = new LaunchSkill();
        public List<LaunchSkill> Skills = new List<LaunchSkill>();
        public IUnitProperties Properties;

        public int TemplateID
        {
            get { return ID; }
        }

        public object Clone()
        {
            UnitInfo copy = (UnitInfo)MemberwiseClone();
            copy.Skills = new List<LaunchSkill>(Skills);
            copy.Properties = Properties == null ? null : (IUnitProperties)Properties.Clone();
            return copy;
        }
    }

    public class SkillTemplate
    {
        public int ID;
        public string Name;
        public int CoolDownMS;
        public int CostMP;
        public bool IsCoolDownWithAction;
        public float AttackRange = 2f;
        public object Properties;

        public int TemplateID
        {
            get { return ID; }
        }
    }

    public class SpellTemplate
    {
        public enum MotionType
        {
            Immovability,
            Straight,
            Missile,
            Cannon,
            HiddenMissile,
            Binding,
        }

        public enum Shape
        {
            Round,
            Line,
            Fan,
        }

        public int ID;
        public string Name;
        public string FileName;
        public string FileNameSpawn;
        public float FileBodyScale;
        public float BodySize = 0.5f;
        public float MSpeedSEC = 10f;
        public float ParabolaHeight;
        public MotionType MType = MotionType.Straight;
        public Shape BodyShape = Shape.Round;
    }

    public class BuffTemplate
    {
        public int ID;
        public string Name;
        public string IconName;
        public int LifeTimeMS;
        public bool IsOverlay;
        public LaunchEffect BindingEffect;
        public List<LaunchEffect> BindingEffectList = new List<LaunchEffect>();
        /// <summary>The effect of each overlay level (level 1 first).</summary>
        public List<LaunchEffect> OverlayBindingEffect = new List<LaunchEffect>();
        /// <summary>Whether the buff changes the unit's model (to UnitFileName).</summary>
        public bool MakeAvatar;
        public string UnitFileName;
        public object Properties;

        public int TemplateID
        {
            get { return ID; }
        }
    }

    public class ItemTemplate
    {
        public int ID;
        public string Name;
        public string FileName;
        public bool Pickable = true;
        public float BodySize = 1f;
        public object Properties;
    }

    /// <summary>
    /// The templates of the data file, by ID. Both spellings of the look-ups are kept (getUnit and
    /// GetUnit ...) because callers use both.
    /// </summary>
    public class TemplateManager
    {
        private readonly Dictionary<int, UnitInfo> mUnits = new Dictionary<int, UnitInfo>();
        private readonly Dictionary<int, SkillTemplate> mSkills = new Dictionary<int, SkillTemplate>();
        private readonly Dictionary<int, SpellTemplate> mSpells = new Dictionary<int, SpellTemplate>();
        private readonly Dictionary<int, BuffTemplate> mBuffs = new Dictionary<int, BuffTemplate>();
        private readonly Dictionary<int, ItemTemplate> mItems = new Dictionary<int, ItemTemplate>();

        public TemplateFactory Factory { get; private set; }

        /// <summary>The game's extra settings (made by the factory from &lt;config&gt;).</summary>
        public object ExtConfig { get; private set; }

        public TemplateManager(TemplateFactory factory)
        {
            Factory = factory ?? new TemplateFactory();
        }

        /// <summary>Reads the templates of a templates.xml file.</summary>
        public void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null)
                {
                    continue;
                }
                switch (e.Name)
                {
                    case "unit":
                        UnitInfo u = XmlFields.Fill(new UnitInfo(), e);
                        u.Properties = (IUnitProperties)FillProperties(Factory.CreateUnitProperties(), e);
                        mUnits[u.ID] = u;
                        break;
                    case "skill":
                        SkillTemplate s = XmlFields.Fill(new SkillTemplate(), e);
                        s.Properties = FillProperties(Factory.CreateSkillProperties(), e);
                        mSkills[s.ID] = s;
                        break;
                    case "spell":
                        SpellTemplate sp = XmlFields.Fill(new SpellTemplate(), e);
                        mSpells[sp.ID] = sp;
                        break;
                    case "buff":
                        BuffTemplate b = XmlFields.Fill(new BuffTemplate(), e);
                        b.Properties = FillProperties(Factory.CreateBuffProperties(), e);
                        mBuffs[b.ID] = b;
                        break;
                    case "item":
                        ItemTemplate i = XmlFields.Fill(new ItemTemplate(), e);
                        i.Properties = FillProperties(Factory.CreateItemProperties(), e);
                        mItems[i.ID] = i;
                        break;
                    case "config":
                        ExtConfig = XmlFields.Fill(Factory.CreateExtConfig(), e);
                        break;
                }
            }
        }

        internal static object FillProperties(object props, XmlElement owner)
        {
            XmlElement e = owner["properties"];
            return e == null ? props : XmlFields.Fill(props, e);
        }

        public UnitInfo getUnit(int id)
        {
            UnitInfo u;
            return mUnits.TryGetValue(id, out u) ? u : null;
        }

        public UnitInfo GetUnit(int id)
        {
            return getUnit(id);
        }

        public SkillTemplate getSkill(int id)
        {
            SkillTemplate s;
            return mSkills.TryGetValue(id, out s) ? s : null;
        }

        public SpellTemplate getSpell(int id)
        {
            SpellTemplate s;
            return mSpells.TryGetValue(id, out s) ? s : null;
        }

        public BuffTemplate getBuff(int id)
        {
            BuffTemplate b;
            return mBuffs.TryGetValue(id, out b) ? b : null;
        }

        public BuffTemplate GetBuff(int id)
        {
            return getBuff(id);
        }

        public ItemTemplate getItem(int id)
        {
            ItemTemplate i;
            return mItems.TryGetValue(id, out i) ? i : null;
        }
    }

    /// <summary>The zone's terrain: its size and the height the client's 3D coordinates are measured from.</summary>
    public class ZoneInfo
    {
        public float Width;
        public float Height;
        public float TotalHeight;

        /// <summary>The map's size along zone x (the map panel scales by it).</summary>
        public float TotalWidth
        {
            get { return Width; }
        }
    }
}
