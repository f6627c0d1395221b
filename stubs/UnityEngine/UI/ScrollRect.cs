// Stand-in for Unity's scroll view (UnityEngine.UI.ScrollRect): written from the project's callers; not Unity's source.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view: no scrolling is simulated, so there is no inertia for StopMovement to stop.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler
    {
        public void StopMovement()
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }
    }
}
