// Stand-in for the 2D Toolkit sprite classes (tk2d, global namespace, not rebuilt): tk2dBaseSprite keeps the
// colour and sorting order the game sets; tk2dSprite is the plain sprite. Nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerCenter = 1,
        UpperLeft = 6
    }

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private int renderLayer;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int SortingOrder
    {
        get { return renderLayer; }
        set { renderLayer = value; }
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}
