// Stand-in for SLua's LuaFunction (SLua): a Lua function that C# code holds; the game only stores it.
// See README.
namespace SLua
{
    public class LuaFunction
    {
    }
}
