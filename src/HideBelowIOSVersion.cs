using UnityEngine;

public class HideBelowIOSVersion : MonoBehaviour
{
    public int majorV = 10;
    public int minorV = 3;

    void Start()
    {
    }
}
