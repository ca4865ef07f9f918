/*
 * Creates five card instances from the prefab in Awake. Initialize then shows only the first count
 * of them and binds each to consecutive deck indices from the row's startDeckIndex.
 */
using UnityEngine;

public class NumberedDeckRow : MonoBehaviour
{
    [SerializeField]
    private NumberedDeckCard m_numberedDeckCardPrefab;

    NumberedDeckCard numberedDeckCardPrefab
    {
        get { return m_numberedDeckCardPrefab; }
    }

    private NumberedDeckCard[] m_numberedDeckCards = new NumberedDeckCard[5];

    private NumberedDeckCard[] numberedDeckCards
    {
        get { return m_numberedDeckCards; }
    }

    void Awake()
    {
        for (int i = 0; i < numberedDeckCards.Length; i++)
        {
            numberedDeckCards[i] = Instantiate(numberedDeckCardPrefab, transform);
        }
    }

    public void Initialize(NumberedDeckRowDetails details)
    {
        for (int i = 0; i < numberedDeckCards.Length; i++)
        {
            // Cards past count stay inactive and unbound, as on the shorter last row.
            numberedDeckCards[i].gameObject.SetActive(i < details.count);
            if (i < details.count)
            {
                numberedDeckCards[i].Initialize(details.dealsView, details.startDeckIndex + i);
            }
        }
    }
}
