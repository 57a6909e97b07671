// Stand-in for Unity's pointer events: the host calls OnPointerClick on a clicked object's
// handlers, as the EventSystem does.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public InputButton button;

        public enum InputButton
        {
            Left,
            Right
        }
    }
}
