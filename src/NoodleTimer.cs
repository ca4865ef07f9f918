/*
 * On launches after the first, adds 5 to the "secondsSinceLastAd" pref every 5 seconds while this
 * component is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoodleTimer : MonoBehaviour
    {

    void Start()
        {
        if (PlayerPrefs.GetInt("firstLaunch", 0) != 0)
            {
            StartCoroutine(timer());
            }
        }

    IEnumerator timer()
        {
        while (true)
            {
            // WaitForSeconds uses scaled time, so the counter stops while Time.timeScale is 0.
            yield return new WaitForSeconds(5f);
            PlayerPrefs.SetInt("secondsSinceLastAd", PlayerPrefs.GetInt("secondsSinceLastAd", 0) + 5);
            }
        }   
    }
