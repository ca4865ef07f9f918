using PridaLia;
using TMPro;
using UnityEngine;

public class AllDecksPurchasedText : MonoBehaviour
{
    private TMP_Text m_text;

    public TMP_Text text
    {
        get { return m_text ? m_text : m_text = GetComponent<TMP_Text>(); }
    }

    /// <summary>
    /// Subscribes in Awake so the price can be added once the store finishes initialising.
    /// </summary>
    void Awake()
    {
        StoreKitManager.Instance.onInit += UpdateText;
    }

    void Start()
    {
        UpdateText();
        NumberedDecksManager.Instance.unlockedDecks.countChanged += DecksUnlockedChanged;
    }

    void OnDestroy()
    {
        StoreKitManager.Instance.onInit -= UpdateText;
        if (NumberedDecksManager.Instance)
        {
            NumberedDecksManager.Instance.unlockedDecks.countChanged -= DecksUnlockedChanged;
        }
    }

    void DecksUnlockedChanged(int obj)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        NumberedDecksManager numberedDecksManager = NumberedDecksManager.Instance;

        // All purchases made, so the label asks for more deals instead of offering a price.
        if (numberedDecksManager.unlockedDecks.count == NumberedDecksManager.MaxDecksUnlockedPurchases)
        {
            text.text = "Request more deals";
            text.alignment = TextAlignmentOptions.Center;
        }
        else
        {
            text.alignment = TextAlignmentOptions.Left;

            // Every purchase unlocks 200 decks of challenges, we want to show the range of decks we can purchase currently.
            // First we start with the last available unlocked bonus deals
            int numberInDeck = numberedDecksManager.unlockedDecks.count * 200;
            // then offset by one because presolved decks aren't counted
            numberInDeck++;
            // then offset again because we want to show the first available deal, not whats unlocked.
            numberInDeck++;
            if (StoreKitManager.FullGameUnlocked)
            {
                // if the client has unlocked the full game, add 20 to offset the 20 bonus deals.
                numberInDeck += 20;
            }
            string productId;
            // The returned bool is not checked; productId is only used when the store is
            // initialised.
            numberedDecksManager.unlockedDecks.TryGetNextAvailableDeckPurchase(out productId);
            // write text.
            text.text = string.Format(format: "Unlock decks {0}-{1} for all modes", arg0: numberInDeck, arg1: numberInDeck + 199);
            if (StoreKitManager.Instance.IsInitialized())
            {
                text.text +=string.Format(format: ": <color=#ffffff>{0}</color>", arg0: StoreKitManager.Instance.getProductPrice(productId));
            }
        }
    }
}
