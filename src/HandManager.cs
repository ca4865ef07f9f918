using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// A pile of cards: a column, a foundation, a booster, the reinforcements or the deal pile.
/// cards runs from the first card laid down to the top card, the one a player takes
/// (cards[cards.Count - 1]). The cards are children of the pile and are laid out in its local
/// space.
/// </summary>
public class HandManager : MonoBehaviour
{
    public List<CardInfo> cards = new List<CardInfo>();

    /// <summary>
    /// Each card lies below the one before it by the card's height (1 unit) plus cardSpacing, or
    /// cardSpacingHidden when the card before it is face down. -1 stacks the cards exactly.
    /// </summary>
    public float cardSpacing = -0.7f;
    public float cardSpacingHidden = -0.85f;

    /// <summary>
    /// true: the pile runs downwards. false: it runs sideways, to the left (the reinforcements,
    /// at the table's right edge), and uses cardSpacing for every card.
    /// </summary>
    public bool stack = true;

    /// <summary>
    /// When above 0, cards only step apart once every this many cards, so the pile shows groups
    /// (the reinforcements: one group of 5 per tap).
    /// </summary>
    public int spaceEveryXCards = 0;

    /// <summary>
    /// Depth step per card (per group when spaceEveryXCards is set), towards the camera.
    /// </summary>
    public float cardZOffset = -0.01f;

    /// <summary>
    /// The most cards the layout makes room for: past it, the steps shrink so the pile keeps the
    /// length it has with maxCards cards.
    /// </summary>
    public int maxCards = 20;

    public UpDownManager gameManager;

    /// <summary>
    /// The pile's outline, shown while the pile is in play.
    /// </summary>
    public GameObject baseObject;

    /// <summary>
    /// Shows the card count for a moment when a move would pass the 20-card limit.
    /// </summary>
    public TextMeshPro maxIndicator;

    int indicatorToken;

    /// <summary>
    /// Puts every card where it belongs (tweening those that are elsewhere) and refreshes the
    /// links between them.
    /// </summary>
    public void updateCardPositions()
    {
        relinkCards();

        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].placeAt(getCardPosition(i));
        }
    }

    /// <summary>
    /// Where the card at index sits, in the pile's local space. index == cards.Count gives the
    /// place of the next card.
    /// </summary>
    public Vector3 getCardPosition(int index)
    {
        float along = 0;

        for (int k = 1; k <= index && k <= cards.Count; k++)
        {
            if (spaceEveryXCards > 0 && k % spaceEveryXCards != 0)
                continue;

            float spacing = cardSpacing;

            if (stack && !cards[k - 1].faceUp)
                spacing = cardSpacingHidden;

            along += 1f + spacing;
        }

        if (maxCards > 0 && cards.Count > maxCards)
            along *= maxCards / (float)cards.Count;

        int zSteps = spaceEveryXCards > 0 ? index / spaceEveryXCards : index;
        float z = zSteps * cardZOffset - index * 0.001f;

        if (stack)
            return new Vector3(0, -along, z);

        return new Vector3(-along, 0, z);
    }

    public void removeCard(CardInfo card)
    {
        cards.Remove(card);
        relinkCards();
    }

    /// <summary>
    /// Each card's attachedCard is the card lying on it; the top card has none. The deal pile
    /// hands out its cards one at a time from the first (cards[0]), so its cards carry no links.
    /// </summary>
    public void relinkCards()
    {
        bool link = gameManager.dealPile != this;

        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].orderInHand = i;
            cards[i].attachedCard = link && i + 1 < cards.Count ? cards[i + 1] : null;
        }
    }

    public int getTopCardValue()
    {
        if (cards.Count == 0)
            return 0;

        return cards[cards.Count - 1].value;
    }

    /// <summary>
    /// Turns the top card face down again (undoing the reveal a move made).
    /// </summary>
    public void unflipTopCard()
    {
        cards[cards.Count - 1].hide();
    }

    /// <summary>
    /// The outline goes at once: the game only passes delay 0.
    /// </summary>
    public void hideBase(float delay)
    {
        baseObject.SetActive(false);
    }

    public void showBase(float delay)
    {
        baseObject.SetActive(true);
    }

    /// <summary>
    /// Shows count (the cards the pile would hold, past the limit) under the pile for a moment.
    /// </summary>
    public void pulseMaxIndicator(int count)
    {
        indicatorToken++;

        maxIndicator.text = count.ToString();
        maxIndicator.transform.localPosition = getCardPosition(cards.Count).MoveZTo(-1f);
        maxIndicator.gameObject.SetActive(true);

        LeanTween.cancel(maxIndicator.gameObject);
        maxIndicator.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        LeanTween.scale(maxIndicator.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutCubic);

        if (gameObject.activeInHierarchy)
            StartCoroutine(hideIndicatorAfter(1.2f, indicatorToken));
    }

    IEnumerator hideIndicatorAfter(float delay, int token)
    {
        yield return new WaitForSeconds(delay);

        if (token == indicatorToken)
            maxIndicator.gameObject.SetActive(false);
    }
}
