/*
 * Keeps five deck-unlock flags saved as a byte array in ObscuredPrefs, plus a count of the set
 * flags that raises countChanged when it changes. The constructor loads the flags, Unlock sets one
 * flag and saves, and TryGetNextAvailableDeckPurchase names the lowest locked index as a lowercase
 * product id.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class UnlockedDecks
{
    public UnlockedDecks()
    {
        unlocks = new bool[5];

        //grab the unlocks
        var ary = ObscuredPrefs.GetByteArray("com.zalmevel.flipflopsolitaire.200decksunlocked");

        int count = 0;
        for (int vC = 0; vC < 5; vC++)
        {
            // Missing bytes count as locked, so a shorter stored array still yields five flags.
            unlocks[vC] = vC < ary.Length && Convert.ToBoolean(ary[vC]);

            if (unlocks[vC])
            {
                count++;
            }
        }

        this.count = count;
    }

    bool[] unlocks { get; set; }

    int m_count;
    public int count
    {
        get { return m_count; }
        set
        {
            if (m_count == value)
            {
                return;
            }

            // Clamped to the range 0 to the number of flags.
            m_count = Mathf.Clamp(value, 0, unlocks.Length);

            if (countChanged != null)
            {
                countChanged(value);
            }

        }
    }

    public Action<int> countChanged { get; set; }

    public bool TryGetNextAvailableDeckPurchase(out string nextPurchaseId)
    {
        // Example: with decks 0 and 2 unlocked, count is 2, which is less than 5, and the returned
        // id ends in 1.
        if (count < unlocks.Length)
        {
            //find the first deck that is not unlocked
            for (int vC = 0; vC < unlocks.Length; vC++)
            {
                if (!unlocks[vC])
                {
                    nextPurchaseId = "com.zalmevel.flipflopsolitaire.200decksunlocked" + vC;
                    nextPurchaseId = nextPurchaseId.ToLower();
                    return true;
                }
            }
        }

        nextPurchaseId = string.Empty;
        return false;
    }

    /// <param name="index">Purchase index, starts at zero</param>
    public void Unlock(int index)
    {
        // Unlocking an index that is already unlocked neither saves again nor raises the count.
        if (!unlocks[index])
        {
            unlocks[index] = true;
            Save();
            count++;
        }
    }

    void Save()
    {
        var ary = new byte[unlocks.Length];
        for (int vC = 0; vC < unlocks.Length; vC++)
        {
            // Each flag is stored as byte 1 or 0, the form the constructor reads back.
            ary[vC] = Convert.ToByte(unlocks[vC]);
        }

        ObscuredPrefs.SetByteArray("com.zalmevel.flipflopsolitaire.200decksunlocked", ary);
        ObscuredPrefs.Save();
    }
}
