// Stand-in for the uTools tween plug-in's ease types (uTools.EaseType); the plug-in's other enums are
// in src/uTools. See README.
namespace uTools
{
    public enum EaseType
    {
        linear,
    }
}
