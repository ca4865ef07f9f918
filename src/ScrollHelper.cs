/*
 * While a pointer is held on this object, overrides the ScrollRect's velocity every frame. The
 * velocity starts at startImpulse and grows by acceleration per second. Releasing the pointer
 * stops the override and leaves the scroll rect's own motion.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private ScrollRect m_scrollRect = null;
    private ScrollRect scrollRect { get { return m_scrollRect; } }
    [SerializeField]
    private Vector2 m_startImpulse;
    private Vector2 startImpulse { get { return m_startImpulse; } }
    [SerializeField]
    private Vector2 m_acceleration;
    private Vector2 acceleration { get { return m_acceleration; } }

    private bool touched { get; set; }
    private Vector2 velocity { get; set; }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second press while already held does not reset the velocity.
        if (!touched) {
            touched = true;
            velocity = startImpulse;
        }
    }

    private void Update()
    {
        if (!touched) {
            return;
        }

        // For example, an impulse of (0,100) and acceleration of (0,200) reach (0,200) after 0.5
        // seconds.
        velocity += Time.deltaTime * acceleration;
        scrollRect.velocity = velocity;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        touched = false;
    }
}
