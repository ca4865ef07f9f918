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
public class CardInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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

    // A move waits one frame (so moveDelay set after moveToPile counts), then tweens.
    bool pendingMove;
    float pendingDelay;
    int moveToken;
    Vector3 targetLocal;
    float moveEndTime;

    bool revealPending;
    int revealToken;

    bool sampling;
    int sampleToken;
    List<CardInfo> sampleRun;
    List<Vector3> sampleStarts;
    Vector3 pulseScale;
    bool pulsing;

    bool dragging;
    bool dragged;
    Vector3 grabOffset;
    float dragStartScreenY;
    List<CardInfo> dragRun;

    bool valueScaleSaved;
    Vector3 valueScale;

    /// <summary>
    /// Resets a (possibly pooled) card to the given values.
    /// </summary>
    public void init(CardValues values, bool faceUp, UpDownManager manager)
    {
        if (gameObject.activeInHierarchy)
            LeanTween.cancel(gameObject);

        suit = values.suit;
        value = values.value;
        this.faceUp = faceUp;
        dropShadowActive = faceUp;
        gameManager = manager;

        parentHand = null;
        attachedCard = null;
        moveLock = false;
        moveDelay = 0;
        orderInHand = 0;
        yDragDist = 0;

        pendingMove = false;
        pendingDelay = 0;
        moveToken++;
        revealPending = false;
        revealToken++;
        sampling = false;
        sampleToken++;
        pulsing = false;
        dragging = false;
        dragged = false;

        gameObject.name = "card " + value + " " + suitName(suit);

        setupCardArt();
        updateArtLayers(0);
    }

    void OnDisable()
    {
        pendingMove = false;
        sampling = false;
        pulsing = false;
        dragging = false;
        moveLock = false;
    }

    static string suitName(int s)
    {
        if (s >= 0 && s < suitNames.Length)
            return suitNames[s];

        return "suit" + s;
    }

    UpDownManager manager()
    {
        return gameManager != null ? gameManager : UpDownManager.Instance;
    }

    //////////////////////////// piles ////////////////////////////

    /// <summary>
    /// Puts the card on top of pile (used when it is dealt into a pile or restored from a save).
    /// </summary>
    public void AddToHand(HandManager pile)
    {
        if (parentHand != null && parentHand != pile)
            parentHand.removeCard(this);

        parentHand = pile;
        transform.SetParent(pile.transform, true);
        pile.addCard(this);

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

        if (pile == null)
            return;

        cancelSampleMove();

        if (pile == oldPile)
        {
            pile.updateCardPositions();
            return;
        }

        List<CardInfo> run = getRun();
        UpDownManager m = gameManager;

        CardInfo uncovered = null;

        if (oldPile != null)
        {
            int index = oldPile.cards.IndexOf(this);

            if (index > 0)
                uncovered = oldPile.cards[index - 1];
        }

        // Only columns turn up the card a move leaves on top.
        bool uncoversFaceDownCard = uncovered != null && !uncovered.faceUp && !uncovered.revealPending &&
            m != null && m.tableau != null && m.tableau.Contains(oldPile);

        if (log && m != null)
            m.logMove(this, uncoversFaceDownCard, pile);

        foreach (CardInfo c in run)
        {
            if (oldPile != null)
                oldPile.cards.Remove(c);

            c.parentHand = pile;
            c.transform.SetParent(pile.transform, true);
            pile.cards.Add(c);
        }

        if (oldPile != null)
            oldPile.relinkCards();

        pile.relinkCards();

        if (uncoversFaceDownCard && reveal)
            uncovered.reveal(0, true);

        startMove(run);

        if (oldPile != null)
            oldPile.updateCardPositions();

        pile.updateCardPositions();

        if (log && m != null)
        {
            AUDIO.AudioManager.PlayDeal();
            m.lastMoveReinforce = oldPile != null && oldPile == m.reinforcements;
            m.checkForGameComplete();
        }
    }

    /// <summary>
    /// This card and the cards lying on it, bottom to top.
    /// </summary>
    List<CardInfo> getRun()
    {
        List<CardInfo> run = new List<CardInfo>();

        for (CardInfo c = this; c != null && !run.Contains(c); c = c.attachedCard)
        {
            run.Add(c);
        }

        return run;
    }

    void startMove(List<CardInfo> run)
    {
        int[] tokens = new int[run.Count];

        for (int i = 0; i < run.Count; i++)
        {
            CardInfo c = run[i];
            c.moveToken++;
            tokens[i] = c.moveToken;
            c.pendingMove = true;
            c.moveLock = true;

            if (c.dragging)
                c.endDragState();
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(moveAfterFrame(run, tokens));
        }
        else
        {
            moveDelay = 0;
            releaseRun(run, tokens, 0);
        }
    }

    IEnumerator moveAfterFrame(List<CardInfo> run, int[] tokens)
    {
        yield return null;

        float delay = moveDelay;
        moveDelay = 0;

        releaseRun(run, tokens, delay);
    }

    void releaseRun(List<CardInfo> run, int[] tokens, float delay)
    {
        List<HandManager> piles = new List<HandManager>();

        for (int i = 0; i < run.Count; i++)
        {
            CardInfo c = run[i];

            if (c == null || c.moveToken != tokens[i])
                continue;

            c.pendingMove = false;
            c.pendingDelay = delay + 0.02f * i;

            if (c.parentHand != null && !piles.Contains(c.parentHand))
                piles.Add(c.parentHand);
            else if (c.parentHand == null)
                c.moveLock = false;
        }

        foreach (HandManager pile in piles)
        {
            pile.updateCardPositions();
        }
    }

    /// <summary>
    /// Called by the pile's layout: the card goes to local (in its pile), tweened when it is
    /// elsewhere.
    /// </summary>
    public void placeAt(Vector3 local)
    {
        targetLocal = local;

        if (pendingMove || dragging || sampling)
            return;

        float delay = pendingDelay;
        pendingDelay = 0;

        Vector3 cur = transform.localPosition;

        if (!gameObject.activeInHierarchy || (delay <= 0 && (cur - local).sqrMagnitude < 0.000001f))
        {
            if (gameObject.activeInHierarchy)
                LeanTween.cancel(gameObject);

            transform.localPosition = local;
            moveLock = false;
            updateArtLayers(0);
            return;
        }

        LeanTween.cancel(gameObject);
        transform.localPosition = cur.MoveZTo(local.z);

        moveLock = true;
        moveEndTime = Time.time + delay + moveTime;
        updateArtLayers(500);

        LeanTween.moveLocalX(gameObject, local.x, moveTime).setDelay(delay).setEase(LeanTweenType.easeOutCubic);
        LeanTween.moveLocalY(gameObject, local.y, moveTime).setDelay(delay).setEase(LeanTweenType.easeOutCubic).setOnComplete(finishMove);
    }

    void finishMove()
    {
        if (pendingMove || dragging || sampling)
            return;

        transform.localPosition = targetLocal;
        moveLock = false;
        updateArtLayers(0);
    }

    void Update()
    {
        // A move whose tween never reported back still ends, shortly after its time.
        if (moveLock && !pendingMove && !dragging && !sampling && Time.time > moveEndTime + 0.5f)
        {
            LeanTween.cancel(gameObject);
            finishMove();
        }
    }

    //////////////////////////// face ////////////////////////////

    /// <summary>
    /// Turns the card face up after delay (it counts as face down until then).
    /// </summary>
    public void reveal(float delay = 0, bool playSound = false)
    {
        revealToken++;

        if (delay <= 0 || !gameObject.activeInHierarchy)
        {
            turnUp(playSound);
            return;
        }

        revealPending = true;
        StartCoroutine(revealAfter(delay, playSound, revealToken));
    }

    IEnumerator revealAfter(float delay, bool playSound, int token)
    {
        yield return new WaitForSeconds(delay);

        if (token == revealToken)
            turnUp(playSound);
    }

    void turnUp(bool playSound)
    {
        revealPending = false;

        bool changed = !faceUp;

        faceUp = true;
        dropShadowActive = true;
        setupCardArt();

        if (changed && playSound)
            AUDIO.AudioManager.PlayDeal();

        if (changed && parentHand != null)
            parentHand.updateCardPositions();
    }

    /// <summary>
    /// Turns the card face down (and drops a reveal still waiting).
    /// </summary>
    public void hide()
    {
        revealToken++;
        revealPending = false;

        bool changed = faceUp;

        faceUp = false;
        dropShadowActive = false;
        setupCardArt();

        if (changed && parentHand != null)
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
        UpDownManager m = manager();

        Color suitColor = Color.black;
        bool hasColor = false;
        Color backColor = Color.white;
        bool hasBack = false;

        if (m != null && m.palettes != null)
        {
            ColorPalette p = m.palettes;

            if (p.palettes != null && p.palettes.Count > 0)
            {
                ColorPalette.Palette palette = p.palettes[Mathf.Clamp(p.curPalette, 0, p.palettes.Count - 1)];

                if (palette.suits != null && palette.suits.Length > 0)
                {
                    suitColor = palette.suits[Mathf.Clamp(suit, 0, palette.suits.Length - 1)];
                    hasColor = true;
                }
            }

            if (p.backColors != null && p.backColors.Length > 0)
            {
                backColor = p.backColor;
                hasBack = true;
            }
        }

        if (valueText != null)
        {
            valueText.text = valueLabel(value);

            if (hasColor)
                valueText.color = suitColor;

            if (!valueScaleSaved)
            {
                valueScale = valueText.transform.localScale;
                valueScaleSaved = true;
            }

            valueText.transform.localScale = m != null && m.bigNumbers ? valueScale * 1.4f : valueScale;
            valueText.gameObject.SetActive(faceUp);
        }

        if (suitText != null)
        {
            // Suits 0-4 are the glyphs 'C' to 'G' of the suit font (as in options).
            suitText.text = Convert.ToChar(67 + Mathf.Clamp(suit, 0, 4)) + string.Empty;

            if (hasColor)
                suitText.color = suitColor;

            suitText.gameObject.SetActive(faceUp);
        }

        if (face != null)
            face.gameObject.SetActive(faceUp);

        if (back != null)
        {
            if (hasBack)
                back.color = backColor;

            back.gameObject.SetActive(!faceUp);
        }

        if (dropShadow != null)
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

        if (dropShadow != null)
        {
            tk2dSprite shadow = dropShadow.GetComponent<tk2dSprite>();

            if (shadow != null)
                shadow.SortingOrder = b;
        }

        if (back != null)
            back.SortingOrder = b + 1;

        if (face != null)
            face.SortingOrder = b + 1;

        if (valueText != null)
            valueText.sortingOrder = b + 2;

        if (suitText != null)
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

        CardInfo below = this;
        CardInfo c = attachedCard;
        int guard = 0;

        while (c != null && guard++ < 200)
        {
            if (!c.faceUp || c.suit != below.suit)
                return false;

            int diff = below.value - c.value;

            if (strict ? diff != 1 : Mathf.Abs(diff) != 1)
                return false;

            below = c;
            c = c.attachedCard;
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

        if (pile == null || !gameObject.activeInHierarchy)
        {
            leadOnToNextHint();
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

        Vector3 target = pile.transform.TransformPoint(pile.getCardPosition(pile.cards.Count));
        Vector3 delta = target - transform.position;
        delta.z = 0;

        sampleToken++;
        StartCoroutine(sampleRoutine(delta, sampleToken));
    }

    IEnumerator sampleRoutine(Vector3 delta, int token)
    {
        float t = 0;
        const float outTime = 0.45f;
        const float holdTime = 0.25f;
        const float backTime = 0.35f;

        while (t < outTime + holdTime + backTime)
        {
            if (token != sampleToken)
                yield break;

            t += Time.deltaTime;

            float k;

            if (t < outTime)
                k = easeOut(t / outTime);
            else if (t < outTime + holdTime)
                k = 1;
            else
                k = 1 - easeOut(Mathf.Clamp01((t - outTime - holdTime) / backTime));

            for (int i = 0; i < sampleRun.Count; i++)
            {
                if (sampleRun[i] != null)
                    sampleRun[i].transform.position = sampleStarts[i] + delta * k;
            }

            yield return null;
        }

        if (token != sampleToken)
            yield break;

        endSample();

        if (parentHand != null)
            parentHand.updateCardPositions();

        leadOnToNextHint();
    }

    static float easeOut(float x)
    {
        x = Mathf.Clamp01(x);
        return 1 - (1 - x) * (1 - x) * (1 - x);
    }

    void endSample()
    {
        if (sampleRun != null)
        {
            for (int i = 0; i < sampleRun.Count; i++)
            {
                CardInfo c = sampleRun[i];

                if (c == null)
                    continue;

                c.transform.position = sampleStarts[i];
                c.sampling = false;
                c.updateArtLayers(0);
            }
        }

        sampleRun = null;
        sampleStarts = null;
        sampling = false;
    }

    void leadOnToNextHint()
    {
        UpDownManager m = manager();

        if (m != null)
            m.nextHint();
    }

    /// <summary>
    /// Stops a hint this card is showing and puts the cards back.
    /// </summary>
    public void cancelSampleMove()
    {
        sampleToken++;

        if (sampleRun != null)
        {
            endSample();

            if (parentHand != null)
                parentHand.updateCardPositions();
        }

        if (pulsing)
        {
            pulsing = false;
            transform.localScale = pulseScale;
        }
    }

    /// <summary>
    /// The reinforcements' hint: the card pulses, then the next hint plays.
    /// </summary>
    public void samplePulse()
    {
        cancelSampleMove();

        if (!gameObject.activeInHierarchy)
        {
            leadOnToNextHint();
            return;
        }

        pulseScale = transform.localScale;
        pulsing = true;
        sampleToken++;
        StartCoroutine(pulseRoutine(sampleToken));
    }

    IEnumerator pulseRoutine(int token)
    {
        float t = 0;
        const float pulseTime = 0.5f;

        while (t < pulseTime * 2)
        {
            if (token != sampleToken)
                yield break;

            t += Time.deltaTime;

            float k = Mathf.Sin(Mathf.Clamp01((t % pulseTime) / pulseTime) * Mathf.PI);
            transform.localScale = pulseScale * (1 + 0.15f * k);

            yield return null;
        }

        if (token != sampleToken)
            yield break;

        pulsing = false;
        transform.localScale = pulseScale;
        leadOnToNextHint();
    }

    //////////////////////////// game complete ////////////////////////////

    /// <summary>
    /// After delay, the card jumps and falls off the bottom of the screen, spinning.
    /// </summary>
    public void doGameCompleteAnimation(float delay)
    {
        LeanTween.cancel(gameObject);

        float side = UnityEngine.Random.Range(-3f, 3f);

        LeanTween.moveY(gameObject, transform.position.y - 20f, 1.4f).setDelay(delay).setEase(LeanTweenType.easeInCubic);
        LeanTween.moveX(gameObject, transform.position.x + side, 1.4f).setDelay(delay).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotateZ(gameObject, side > 0 ? -200f : 200f, 1.4f).setDelay(delay).setEase(LeanTweenType.easeInQuad);
    }

    //////////////////////////// input ////////////////////////////

    bool canTakeInput()
    {
        UpDownManager m = gameManager;

        if (m == null || parentHand == null)
            return false;

        if (!m.dealCompelte || m.gameComplete || moveLock || sampling)
            return false;

        // Outside the columns and the reinforcements the cards lie (almost) exactly on each
        // other: only the top one can be touched.
        if (parentHand != m.reinforcements && (m.tableau == null || !m.tableau.Contains(parentHand)) &&
            parentHand.cards.Count > 0 && parentHand.cards[parentHand.cards.Count - 1] != this)
            return false;

        return true;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        dragged = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    /// <summary>
    /// A tap on a face-up card whose run may move, or on any reinforcements card.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (dragged || !canTakeInput())
            return;

        if (parentHand == gameManager.reinforcements)
        {
            if (parentHand.cards.Count >= 5)
                gameManager.clickedCard(this);

            return;
        }

        if (parentHand == gameManager.dealPile)
            return;

        if (faceUp && checkDragLegal(false))
            gameManager.clickedCard(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragged = true;

        if (!canTakeInput() || !faceUp || !checkDragLegal(false))
            return;

        UpDownManager m = gameManager;

        if (parentHand == m.reinforcements || parentHand == m.dealPile || m.gettingHints || (m.paused && m.pauseMenu != null && m.pauseMenu.activeSelf))
            return;

        if (Camera.main == null)
            return;

        dragRun = getRun();

        foreach (CardInfo c in dragRun)
        {
            if (c.moveLock)
                return;
        }

        dragging = true;
        yDragDist = 0;
        dragStartScreenY = eventData.position.y;

        Vector3 pointer = pointerWorld(eventData);
        grabOffset = transform.position - pointer;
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
        if (!dragging || dragRun == null)
            return;

        Vector3 pointer = pointerWorld(eventData);
        Vector3 p = pointer + grabOffset;
        p.z = transform.position.z;
        transform.position = p;

        yDragDist = dragStartScreenY - eventData.position.y;

        // The cards lying on it follow, spaced as in the pile.
        if (parentHand != null)
        {
            Vector3 headSlot = parentHand.getCardPosition(orderInHand);

            for (int i = 1; i < dragRun.Count; i++)
            {
                CardInfo c = dragRun[i];

                if (c != null && c.parentHand == parentHand)
                    c.transform.localPosition = transform.localPosition + (parentHand.getCardPosition(c.orderInHand) - headSlot);
            }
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

        if (parentHand == before && before != null)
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
