using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A card's suit and value (1 = ace .. 13 = king) before it becomes a CardInfo.
/// </summary>
public class CardValues
{
    public int suit;
    public int value;

    public CardValues()
    {
    }

    public CardValues(int suit, int value)
    {
        this.suit = suit;
        this.value = value;
    }
}

/// <summary>
/// The cards of one deal, in the order they are dealt: pop() gives the next one.
/// </summary>
public class Deck
{
    List<CardValues> cards = new List<CardValues>();

    // The tutorial deal, in dealing order (see UpDownManager.dealGameIn): 25 cards for the
    // columns in five rounds of five (the last round face up), 2 boosters, then the
    // reinforcements, whose last card is on top and is handed out first. Every face-up card can
    // go home in turn: the first foundation fills from the column tops and the cards they uncover,
    // the boosters finish the second and start the third, and each tap on the reinforcements
    // deals the next five values in order.
    static readonly int[] tutorialOrder =
    {
        8, 9, 10, 11, 12,
        3, 4, 5, 6, 7,
        11, 12, 13, 1, 2,
        6, 7, 8, 9, 10,
        1, 2, 3, 4, 5,

        13, 1,

        13, 12, 11, 10, 9,
        8, 7, 6, 5, 4,
        3, 2, 1, 13, 12,
        11, 10, 9, 8, 7,
        6, 5, 4, 3, 2,
    };

    /// <summary>
    /// nSetsInDeck sets of 13 cards; set s is in suit s % numSuits. Shuffled with
    /// UnityEngine.Random, so the seed set before this call decides the deal. The tutorial deal
    /// (4 sets) is a fixed order.
    /// </summary>
    public void setupNewDeck(int numSuits, int nSetsInDeck, bool tutorial)
    {
        cards.Clear();

        if (tutorial)
        {
            foreach (int v in tutorialOrder)
            {
                cards.Add(new CardValues(0, v));
            }

            return;
        }

        for (int s = 0; s < nSetsInDeck; s++)
        {
            for (int v = 1; v <= 13; v++)
            {
                cards.Add(new CardValues(s % numSuits, v));
            }
        }

        // Fisher-Yates.
        for (int i = cards.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            CardValues t = cards[i];
            cards[i] = cards[j];
            cards[j] = t;
        }
    }

    /// <summary>
    /// Takes the next card off the deck.
    /// </summary>
    public CardValues pop()
    {
        CardValues c = cards[0];
        cards.RemoveAt(0);
        return c;
    }
}
