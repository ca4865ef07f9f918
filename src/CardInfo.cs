using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// One card on the table (or a sample card in options). It knows its pile (parentHand) and the
/// card lying on it there (attachedCard), moves itself between piles, turns, shows hints, and
/// takes the player's taps and drags.
/// </summary>
public class CardInfo : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public HandManager parentHand;
    public int cardID;
    public int suit;
    /// <summary>
    /// 1 = ace .. 13 = king.
    /// </summary>
    public int value;
    public bool faceUp;
    /// <summary>
    /// The shadow shows while the card lies face up.
    /// </summary>
    public bool dropShadowActive;
    /// <summary>
    /// The card lying on this one in the same pile; null for the top card.
    /// </summary>
    public CardInfo attachedCard;
    /// <summary>
    /// true while the card is on its way to its place.
    /// </summary>
    public bool moveLock;
    public int orderInHand;
    /// <summary>
    /// Wait before the next move starts; it may be set right after moveToPile, in the same frame.
    /// </summary>
    public float moveDelay;
    /// <summary>
    /// Screen pixels the pointer travelled in y during the last drag: negative is upwards.
    /// </summary>
    public float yDragDist;

    public UpDownManager gameManager;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public TextMeshPro valueText;
    public TextMeshPro suitText;
    public tk2dSprite face;
    public tk2dSprite back;
    public GameObject dropShadow;

    public float moveTime = 0.2f;

    static readonly string[] suitNames = { "spades", "hearts", "clubs", "diamonds", "stars" };

    // A move waits one frame (so moveDelay set after moveToPile counts), then tweens. pendingRun is
    // the run whose move the card waits for; a newer move of the card takes it over.
    List<CardInfo> pendingRun;
    float pendingDelay;

    // A reveal waiting for its time (null when none); hide or a newer reveal drops it.
    object pendingReveal;

    bool sampling;
    int sampleToken;
    List<CardInfo> sampleRun;
    List<Vector3> sampleStarts;
    Vector3 pulseScale;
    bool pulsing;

    bool dragging;
    Vector3 grabOffset;
    float dragStartScreenY;
    List<CardInfo> dragRun;

    bool valueScaleSaved;
    Vector3 valueScale;

    /// <summary>
    /// Sets a (possibly pooled) card to the given values; what a pooled card was doing was
    /// dropped when it was switched off (OnDisable).
    /// </summary>
    public void init(CardValues values, bool faceUp, UpDownManager manager)
    {
        LeanTween.cancel(gameObject);
        // A won game's celebration leaves its cards turned.
        transform.localEulerAngles = Vector3.zero;

        suit = values.suit;
        value = values.value;
        this.faceUp = faceUp;
        dropShadowActive = faceUp;
        gameManager = manager;
        orderInHand = 0;

        gameObject.name = "card " + value + " " + suitNames[suit];

        setupCardArt();
        updateArtLayers(0);
    }

    // Switching a card off stops its coroutines: the move, reveal and hint they were running are
    // dropped with them.
    void OnDisable()
    {
        pendingRun = null;
        pendingDelay = 0;
        moveDelay = 0;
        moveLock = false;
        pendingReveal = null;
        sampling = false;
        sampleRun = null;
        pulsing = false;
        dragging = false;
    }

    //////////////////////////// piles ////////////////////////////

    /// <summary>
    /// Puts the card on top of pile (used when it is dealt into a pile or restored from a save).
    /// </summary>
    public void AddToHand(HandManager pile)
    {
        parentHand = pile;
        transform.SetParent(pile.transform, true);
        pile.cards.Add(this);
        pile.relinkCards();

        startMove(new List<CardInfo> { this });
    }

    /// <summary>
    /// Moves this card and every card attached to it, in order, onto pile. A logged move is a
    /// player's: it is recorded for undo before anything changes, reveals the face-down card it
    /// uncovers in a column (when reveal is true), and ends with the game-complete check.
    /// </summary>
    public void moveToPile(HandManager pile, bool log = true, bool reveal = true)
    {
        HandManager oldPile = parentHand;

        cancelSampleMove();

        if (pile == oldPile)
        {
            pile.updateCardPositions();
            return;
        }

        List<CardInfo> run = getRun();
        UpDownManager m = gameManager;

        int index = oldPile.cards.IndexOf(this);
        CardInfo uncovered = index > 0 ? oldPile.cards[index - 1] : null;

        // Only columns turn up the card a move leaves on top.
        bool uncoversFaceDownCard = uncovered != null && !uncovered.faceUp && uncovered.pendingReveal == null &&
            m.tableau.Contains(oldPile);

        if (log)
            m.logMove(this, uncoversFaceDownCard, pile);

        foreach (CardInfo c in run)
        {
            oldPile.cards.Remove(c);
            c.parentHand = pile;
            c.transform.SetParent(pile.transform, true);
            pile.cards.Add(c);
        }

        // The run's places in pile count from here (a card being dragged is dropped at its new one).
        pile.relinkCards();

        if (uncoversFaceDownCard && reveal)
            uncovered.reveal(0, true);

        startMove(run);

        oldPile.updateCardPositions();
        pile.updateCardPositions();

        if (log)
        {
            AUDIO.AudioManager.PlayDeal();
            m.lastMoveReinforce = oldPile == m.reinforcements;
            m.checkForGameComplete();
        }
    }

    /// <summary>
    /// This card and the cards lying on it, bottom to top.
    /// </summary>
    List<CardInfo> getRun()
    {
        List<CardInfo> run = new List<CardInfo>();

        for (CardInfo c = this; c != null; c = c.attachedCard)
        {
            run.Add(c);
        }

        return run;
    }

    void startMove(List<CardInfo> run)
    {
        foreach (CardInfo c in run)
        {
            c.pendingRun = run;
            c.moveLock = true;

            if (c.dragging)
                c.endDragState();
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(moveAfterFrame(run));
        }
        else
        {
            moveDelay = 0;
            releaseRun(run, 0);
        }
    }

    IEnumerator moveAfterFrame(List<CardInfo> run)
    {
        yield return null;

        float delay = moveDelay;
        moveDelay = 0;

        releaseRun(run, delay);
    }

    void releaseRun(List<CardInfo> run, float delay)
    {
        List<HandManager> piles = new List<HandManager>();

        for (int i = 0; i < run.Count; i++)
        {
            CardInfo c = run[i];

            if (c.pendingRun != run)
                continue;

            c.pendingRun = null;
            c.pendingDelay = delay + 0.02f * i;

            if (!piles.Contains(c.parentHand))
                piles.Add(c.parentHand);
        }

        foreach (HandManager pile in piles)
        {
            pile.updateCardPositions();
        }
    }

    /// <summary>
    /// A card waiting for its move, dragged or showing a hint stays where it is.
    /// </summary>
    bool held
    {
        get { return pendingRun != null || dragging || sampling; }
    }

    /// <summary>
    /// Called by the pile's layout: the card goes to local (in its pile), tweened when it is
    /// elsewhere.
    /// </summary>
    public void placeAt(Vector3 local)
    {
        if (held)
            return;

        float delay = pendingDelay;
        pendingDelay = 0;

        LeanTween.cancel(gameObject);

        if (!gameObject.activeInHierarchy || (delay <= 0 && (transform.localPosition - local).sqrMagnitude < 0.000001f))
        {
            transform.localPosition = local;
            finishMove();
            return;
        }

        transform.localPosition = transform.localPosition.MoveZTo(local.z);

        moveLock = true;
        updateArtLayers(500);

        LeanTween.moveLocalX(gameObject, local.x, moveTime).setDelay(delay).setEase(LeanTweenType.easeOutCubic);
        LeanTween.moveLocalY(gameObject, local.y, moveTime).setDelay(delay).setEase(LeanTweenType.easeOutCubic).setOnComplete(finishMove);
    }

    void finishMove()
    {
        if (held)
            return;

        moveLock = false;
        updateArtLayers(0);
    }

    //////////////////////////// face ////////////////////////////

    /// <summary>
    /// Turns the card face up after delay (it counts as face down until then).
    /// </summary>
    public void reveal(float delay = 0, bool playSound = false)
    {
        if (delay <= 0 || !gameObject.activeInHierarchy)
        {
            turn(true, playSound);
            return;
        }

        object ticket = new object();
        pendingReveal = ticket;
        StartCoroutine(revealAfter(delay, playSound, ticket));
    }

    IEnumerator revealAfter(float delay, bool playSound, object ticket)
    {
        yield return new WaitForSeconds(delay);

        if (ticket == pendingReveal)
            turn(true, playSound);
    }

    /// <summary>
    /// Turns the card face down (and drops a reveal still waiting).
    /// </summary>
    public void hide()
    {
        turn(false, false);
    }

    void turn(bool up, bool playSound)
    {
        pendingReveal = null;

        bool changed = faceUp != up;

        faceUp = up;
        dropShadowActive = up;
        setupCardArt();

        if (!changed)
            return;

        if (playSound)
            AUDIO.AudioManager.PlayDeal();

        parentHand.updateCardPositions();
    }

    /// <summary>
    /// Puts the card on the UI layer (cards dealt to the boosters, reinforcements and deal pile)
    /// or back on the default layer.
    /// </summary>
    public void moveToUI(bool ui)
    {
        gameObject.layer = ui ? 5 : 0;
    }

    /// <summary>
    /// Value, suit glyph and colour from the chosen palette, big numbers, and the chosen back;
    /// the face or the back shows as the card lies.
    /// </summary>
    public void setupCardArt()
    {
        ColorPalette palettes = gameManager.palettes;
        Color suitColor = palettes.palettes[palettes.curPalette].suits[suit];

        if (!valueScaleSaved)
        {
            valueScale = valueText.transform.localScale;
            valueScaleSaved = true;
        }

        valueText.text = valueLabel(value);
        valueText.color = suitColor;
        valueText.transform.localScale = gameManager.bigNumbers ? valueScale * 1.4f : valueScale;
        valueText.gameObject.SetActive(faceUp);

        // Suits 0-4 are the glyphs 'C' to 'G' of the suit font (as in options).
        suitText.text = Convert.ToChar(67 + suit) + string.Empty;
        suitText.color = suitColor;
        suitText.gameObject.SetActive(faceUp);

        face.gameObject.SetActive(faceUp);

        back.color = palettes.backColors[palettes.curBackPalette];
        back.gameObject.SetActive(!faceUp);

        dropShadow.SetActive(dropShadowActive);
    }

    static string valueLabel(int v)
    {
        if (v == 1)
            return "A";
        if (v == 11)
            return "J";
        if (v == 12)
            return "Q";
        if (v == 13)
            return "K";

        return v.ToString();
    }

    /// <summary>
    /// Sorting orders of the card's art: order plus 4 per place in the pile (shadow, then face or
    /// back, then the texts).
    /// </summary>
    public void updateArtLayers(int order)
    {
        int b = order + orderInHand * 4;

        dropShadow.GetComponent<tk2dSprite>().SortingOrder = b;
        back.SortingOrder = b + 1;
        face.SortingOrder = b + 1;
        valueText.sortingOrder = b + 2;
        suitText.sortingOrder = b + 2;
    }

    //////////////////////////// runs ////////////////////////////

    /// <summary>
    /// Whether this card and the cards lying on it may move together as one run: all face up and
    /// of one suit, each one value away from the card it lies on (a column builds up or down, see
    /// isLegalMove). strict asks for a descending run, each card one lower, as the table win needs
    /// (a full 13-to-1 run passes).
    /// </summary>
    public bool checkDragLegal(bool strict)
    {
        if (!faceUp)
            return false;

        for (CardInfo below = this, c = attachedCard; c != null; below = c, c = c.attachedCard)
        {
            if (!c.faceUp || c.suit != below.suit)
                return false;

            int diff = below.value - c.value;

            if (strict ? diff != 1 : Mathf.Abs(diff) != 1)
                return false;
        }

        return true;
    }

    //////////////////////////// hints ////////////////////////////

    /// <summary>
    /// Shows a hint: the card, with the cards lying on it, goes to pile and back; then the next
    /// hint plays.
    /// </summary>
    public void moveToPileSample(HandManager pile)
    {
        cancelSampleMove();

        if (!gameObject.activeInHierarchy)
        {
            gameManager.nextHint();
            return;
        }

        sampleRun = getRun();
        sampleStarts = new List<Vector3>();

        foreach (CardInfo c in sampleRun)
        {
            sampleStarts.Add(c.transform.position);
            c.sampling = true;
            c.updateArtLayers(800);
        }

        Vector3 delta = pile.transform.TransformPoint(pile.getCardPosition(pile.cards.Count)) - transform.position;
        delta.z = 0;

        const float outTime = 0.45f;
        const float holdTime = 0.25f;
        const float backTime = 0.35f;

        StartCoroutine(showHint(outTime + holdTime + backTime, t =>
        {
            float k;

            if (t < outTime)
                k = easeOut(t / outTime);
            else if (t < outTime + holdTime)
                k = 1;
            else
                k = 1 - easeOut((t - outTime - holdTime) / backTime);

            for (int i = 0; i < sampleRun.Count; i++)
            {
                sampleRun[i].transform.position = sampleStarts[i] + delta * k;
            }
        }));
    }

    /// <summary>
    /// The reinforcements' hint: the card pulses, then the next hint plays.
    /// </summary>
    public void samplePulse()
    {
        cancelSampleMove();

        if (!gameObject.activeInHierarchy)
        {
            gameManager.nextHint();
            return;
        }

        pulseScale = transform.localScale;
        pulsing = true;

        const float pulseTime = 0.5f;

        StartCoroutine(showHint(pulseTime * 2, t =>
        {
            float k = Mathf.Sin(Mathf.Clamp01((t % pulseTime) / pulseTime) * Mathf.PI);
            transform.localScale = pulseScale * (1 + 0.15f * k);
        }));
    }

    /// <summary>
    /// Plays a hint for duration, giving show the time since it began each frame; then puts the
    /// cards back and leads on to the next hint. A cancelled hint stops at once.
    /// </summary>
    IEnumerator showHint(float duration, Action<float> show)
    {
        int token = sampleToken;

        for (float t = 0; t < duration; )
        {
            t += Time.deltaTime;
            show(t);

            yield return null;

            if (token != sampleToken)
                yield break;
        }

        cancelSampleMove();
        gameManager.nextHint();
    }

    static float easeOut(float x)
    {
        x = Mathf.Clamp01(x);
        return 1 - (1 - x) * (1 - x) * (1 - x);
    }

    /// <summary>
    /// Stops a hint this card is showing and puts the cards back.
    /// </summary>
    public void cancelSampleMove()
    {
        sampleToken++;

        if (sampleRun != null)
        {
            for (int i = 0; i < sampleRun.Count; i++)
            {
                CardInfo c = sampleRun[i];

                c.transform.position = sampleStarts[i];
                c.sampling = false;
                c.updateArtLayers(0);
            }

            sampleRun = null;
            parentHand.updateCardPositions();
        }

        if (pulsing)
        {
            pulsing = false;
            transform.localScale = pulseScale;
        }
    }

    //////////////////////////// game complete ////////////////////////////

    /// <summary>
    /// After delay, the card jumps and falls off the bottom of the screen, spinning. It leaves
    /// its foundation at once, so the celebration's next pick is the card beneath.
    /// </summary>
    public void doGameCompleteAnimation(float delay)
    {
        LeanTween.cancel(gameObject);
        parentHand.removeCard(this);

        float side = UnityEngine.Random.Range(-3f, 3f);

        LeanTween.moveY(gameObject, transform.position.y - 20f, 1.4f).setDelay(delay).setEase(LeanTweenType.easeInCubic);
        LeanTween.moveX(gameObject, transform.position.x + side, 1.4f).setDelay(delay).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotateZ(gameObject, side > 0 ? -200f : 200f, 1.4f).setDelay(delay).setEase(LeanTweenType.easeInQuad);
    }

    //////////////////////////// input ////////////////////////////

    bool canTakeInput()
    {
        UpDownManager m = gameManager;

        if (!m.dealCompelte || m.gameComplete || moveLock || sampling)
            return false;

        // Outside the columns and the reinforcements the cards lie (almost) exactly on each
        // other: only the top one can be touched.
        return parentHand == m.reinforcements || m.tableau.Contains(parentHand) ||
            parentHand.cards[parentHand.cards.Count - 1] == this;
    }

    /// <summary>
    /// A tap on a face-up card whose run may move, or on any reinforcements card. (A drag ends
    /// without a tap.)
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!canTakeInput())
            return;

        if (parentHand == gameManager.reinforcements)
        {
            if (parentHand.cards.Count >= 5)
                gameManager.clickedCard(this);

            return;
        }

        if (parentHand != gameManager.dealPile && checkDragLegal(false))
            gameManager.clickedCard(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!canTakeInput() || !checkDragLegal(false))
            return;

        UpDownManager m = gameManager;

        if (parentHand == m.reinforcements || parentHand == m.dealPile || m.gettingHints || (m.paused && m.pauseMenu.activeSelf))
            return;

        dragRun = getRun();

        foreach (CardInfo c in dragRun)
        {
            if (c.moveLock)
                return;
        }

        dragStartScreenY = eventData.position.y;

        grabOffset = transform.position - pointerWorld(eventData);
        grabOffset.z = 0;

        foreach (CardInfo c in dragRun)
        {
            LeanTween.cancel(c.gameObject);
            c.dragging = true;
            c.updateArtLayers(800);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
            return;

        Vector3 p = pointerWorld(eventData) + grabOffset;
        p.z = transform.position.z;
        transform.position = p;

        // The cards lying on it follow, spaced as in the pile.
        Vector3 headSlot = parentHand.getCardPosition(orderInHand);

        for (int i = 1; i < dragRun.Count; i++)
        {
            CardInfo c = dragRun[i];

            if (c.parentHand == parentHand)
                c.transform.localPosition = transform.localPosition + (parentHand.getCardPosition(c.orderInHand) - headSlot);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
            return;

        yDragDist = dragStartScreenY - eventData.position.y;

        foreach (CardInfo c in dragRun)
        {
            c.endDragState();
        }

        dragRun = null;

        HandManager before = parentHand;

        // The manager moves the card when the drop is legal; otherwise it goes back to its place.
        gameManager.updateCardParent(this);

        if (parentHand == before)
            before.updateCardPositions();
    }

    void endDragState()
    {
        dragging = false;
        updateArtLayers(0);
    }

    Vector3 pointerWorld(PointerEventData eventData)
    {
        Vector3 w = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
        w.z = 0;
        return w;
    }
}
