// Stand-in for SLua's LuaObject (SLua): registers C# names into a Lua state of the KeraLua package
// (native Lua 5.4). See README.
using System;
using KeraLua;

namespace SLua
{
    /// <summary>Base of the generated classes that register C# names in Lua.</summary>
    public class LuaObject
    {
        /// <summary>
        /// Pushes the table at a dotted path of globals ("PublicConst.FingerLayer" is the field
        /// FingerLayer of the global PublicConst), making the tables that don't exist yet.
        /// </summary>
        public static void getEnumTable(IntPtr l, string t)
        {
            Lua lua = Lua.FromIntPtr(l);
            lua.PushGlobalTable();
            foreach (string name in t.Split('.'))
            {
                if (lua.GetField(-1, name) != LuaType.Table)
                {
                    lua.Pop(1);
                    lua.NewTable();
                    lua.PushCopy(-1);
                    lua.SetField(-3, name);
                }
                lua.Remove(-2);
            }
        }

        /// <summary>Sets the field name of the table on top of the stack to the number v.</summary>
        public static void addMember(IntPtr l, int v, string name)
        {
            Lua lua = Lua.FromIntPtr(l);
            lua.PushInteger(v);
            lua.SetField(-2, name);
        }
    }
}
