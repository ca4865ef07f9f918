/*
 * Waits `seconds` after Start using a coroutine, then activates the assigned toEnable object once.
 */
using UnityEngine;
using System.Collections;

public class EnableAfterTime : MonoBehaviour
{

    public GameObject toEnable;
    public float seconds = 0.2f;

	// Use this for initialization
	void Start ()
    {
        StartCoroutine(enableAfter(seconds));
	}
	
	IEnumerator enableAfter(float time)
    {
        yield return new WaitForSeconds(time);
        toEnable.SetActive(true);
    }
}
