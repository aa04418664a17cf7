// Stand-in for the maker's UI library (CommonUI.Gemo): a rectangle (a tile's region in its image); see README.
namespace CommonUI.Gemo
{
    public class Rectangle2D
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public Rectangle2D()
        {
        }

        public Rectangle2D(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
