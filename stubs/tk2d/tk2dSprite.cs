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

    public Color color { get; set; } = Color.white;

    public int SortingOrder { get; set; }
}

public class tk2dSprite : tk2dBaseSprite
{
}
