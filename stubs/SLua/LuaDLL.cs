// Stand-in for SLua's native Lua calls (LuaInterface.LuaDLL), handed on to the KeraLua package (native
// Lua 5.4). See README.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        /// <summary>Pops n values from the stack of the state l.</summary>
        public static void lua_pop(IntPtr l, int n)
        {
            Lua.FromIntPtr(l).Pop(n);
        }
    }
}
