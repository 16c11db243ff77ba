// Stand-in for the Unity engine: the UGUI, sprite atlas and events parts src uses.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
