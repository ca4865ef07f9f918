/*
 * On Awake, keeps this object active only on the device kinds ticked in the inspector, checking
 * iPhone X before iPad. Any other device deactivates it.
 */
using UnityEngine;

public class DisplayOnDevice : MonoBehaviour {
    [SerializeField] bool m_iPhoneX = false;
    bool iPhoneX { get { return m_iPhoneX; } }
    [SerializeField] bool m_iPadNew = false;
    bool iPadNew { get { return m_iPadNew; } }

    private void Awake()
    {
        if (Platform.isiPhoneX()) {
            gameObject.SetActive(iPhoneX);
        }
        else if (Platform.isiPad()) {
            gameObject.SetActive(iPadNew);
        }
        else {
            gameObject.SetActive(false);
        }
    }
}
