/*
 * Declares Lua interop types: callbacks that take a native Lua state pointer and return an int, a
 * reader state with sequential layout, a chunk reader, and thread status codes.
 */
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    public delegate int LuaFunctionCallback(IntPtr luaState);

    public delegate int LuaCSFunction( IntPtr luaState);

    [StructLayout(LayoutKind.Sequential)]
    public struct ReaderInfo
    {
        public String chunkData;
        public bool finished;
    }

    public delegate string LuaChunkReader(IntPtr luaState, ref ReaderInfo data, ref uint size);

    public enum LuaThreadStatus
    {
        /// <summary>
        /// Numbering starts at 1, so no status member has the value 0.
        /// </summary>
        LUA_YIELD=1,
        LUA_ERRRUN=2,
        LUA_ERRSYNTAX=3,
        LUA_ERRMEM=4,
        LUA_ERRERR=5,
	}
}
