/*
 * Pairs a Lua function with a router string, an action name and a C# callback taking one object,
 * as an internal value type.
 */
using System;
using LuaCSFunction = LuaInterface.LuaCSFunction;
using LuaThreadStatus = LuaInterface.LuaThreadStatus;
using LuaChunkReader = System.Object;
using LuaChunkReaderCallback = System.Object;
using AssemblyBuilder = System.Reflection.Emit.AssemblyBuilder;
using ReaderInfo = LuaInterface.ReaderInfo;
using UriBuilder = System.UriBuilder;

internal struct LuaAction
{
    public SLua.LuaFunction Func;
    public string Router;
    public string ActionName;
    /// <summary>
    /// Copying the struct copies these references, so copies share the same function and callback.
    /// </summary>
    public Action<object> Action;
}
