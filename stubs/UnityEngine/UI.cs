// Plain stand-in for the Unity engine's UI parts (CanvasGroup, UI.Image). Not the engine; see
// README.md.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Made on a UI object: new GameObject(name, typeof(RectTransform)).</summary>
    public class Image : MonoBehaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
