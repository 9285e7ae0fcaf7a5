// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: Image and Text keep what the scripts
// set; the host delivers clicks through IPointerClickHandler.
namespace UnityEngine.UI
{
    public sealed class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Text : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
