// Stand-in for the maker's UI library (CommonUI.Cell, CommonUI.Cell.Game): sprite resources of the
// maker's sprite editor. The art is not here: a resource only holds its file and names; see README.
namespace CommonUI.Cell
{
    /// <summary>A sprite resource file (its images and sprites).</summary>
    public class CPJResource
    {
        public CPJResource(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    /// <summary>An image atlas used as a bitmap font.</summary>
    public class CPJAtlas
    {
    }
}

namespace CommonUI.Cell.Game
{
    using CommonUI.Cell;

    /// <summary>One animated sprite of a sprite resource.</summary>
    public class CSpriteMeta
    {
        public CSpriteMeta(CPJResource resource, string name)
        {
            Resource = resource;
            Name = name;
        }

        public CPJResource Resource { get; private set; }
        public string Name { get; private set; }
    }
}
