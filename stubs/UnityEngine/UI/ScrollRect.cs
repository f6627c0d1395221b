// Stand-in for Unity's scroll view (UnityEngine.UI.ScrollRect): written from the project's callers; not Unity's source.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view: no scrolling is simulated; StopMovement zeroes the inertia.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler
    {
        [System.NonSerialized] Vector2 m_Velocity;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public void StopMovement()
        {
            m_Velocity = new Vector2(0f, 0f);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }
    }
}
