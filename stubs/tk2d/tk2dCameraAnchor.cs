// Stand-in for the 2D Toolkit tk2dCameraAnchor (tk2d, global namespace, not rebuilt): keeps its object at a
// point of the screen (the upper left corner or the middle of the lower edge, plus an offset in pixels), seen
// through the anchor camera (Camera.main when unset), so things placed under it follow the screen's shape.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField]
    private tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    private Camera _anchorCamera = null;

    public tk2dBaseSprite.Anchor AnchorPoint
    {
        get { return anchor; }
        set { anchor = value; UpdateAnchor(); }
    }

    void Start()
    {
        UpdateAnchor();
    }

    void LateUpdate()
    {
        UpdateAnchor();
    }

    private void UpdateAnchor()
    {
        Camera cam = _anchorCamera != null ? _anchorCamera : Camera.main;
        if (cam == null) return;

        int column = (int)anchor % 3;   // 0 left, 1 centre, 2 right
        int row = (int)anchor / 3;      // 0 lower, 1 middle, 2 upper
        float x = Screen.width * 0.5f * column + offset.x;
        float y = Screen.height * 0.5f * row + offset.y;

        Vector3 world = cam.ScreenToWorldPoint(new Vector3(x, y, 0f));
        Vector3 position = transform.position;
        transform.position = new Vector3(world.x, world.y, position.z);
    }
}
