// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems): UI components draw nothing
// and only hold the values they are given; pointer events carry what the raiser puts in them. See README.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4,
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Component
    {
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Radial360 = 4,
        }

        public enum Origin360
        {
            Top = 2,
        }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        /// <summary>
        /// A plain field, so values outside 0..1 are kept. Unity's Image.fillAmount setter clamps
        /// them to 0..1.
        /// </summary>
        public float fillAmount = 1;
        public int fillOrigin;
        public bool fillClockwise = true;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class InputField : Behaviour
    {
        public enum ContentType
        {
            Alphanumeric = 2,
            Password = 7,
        }
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Outline : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>A pointer event as raised by the UI (the raiser fills it in).</summary>
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
