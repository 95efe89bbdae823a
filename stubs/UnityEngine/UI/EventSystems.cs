// Stand-in for UnityEngine.EventSystems (uGUI events): the UIBehaviour base, pointer event data and the drag handler interfaces the game implements.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Called by the engine by name like any Awake; subclasses override it.
        /// </summary>
        protected virtual void Awake() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public InputButton button { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
