/*
 * isPurchased reports the "100GamesWon" flag from EventPrefs, defaulting to false, as an
 * ObscuredBool. OptionsMenuManager uses it to unlock paid buttons.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;
using Library.Scripts.Utils;

public class PurchaseManager : MonoBehaviour
    {
    public bool test;
    public bool testAll;


    public ObscuredBool isPurchased()
        {
        return EventPrefs.GetBool("100GamesWon", false);
        }

    void Start()
        {
        }
    }
