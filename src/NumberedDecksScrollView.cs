/*
 * Shows a snapping list of numbered-deck rows using a small pool of row objects. The pool covers
 * the viewport plus spare rows, and rows are moved between the two ends of the layout as the
 * content scrolls. Start builds the pool, sizes the content from the unlocked game count, jumps to
 * the highest solved deck and fills the rows. Each LateUpdate resizes the content, eases it toward
 * a row boundary once scrolling is slow, recycles rows and refreshes the range label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class NumberedDecksScrollView : PridaLia.Singleton<NumberedDecksScrollView>, IBeginDragHandler, IEndDragHandler
{
    // This affects how far the mass need to travel scrolling up before it skip a position
    private const float MinScrollSpeedBeforeSnappingToPosition = 500f;
    /// <summary>
    /// Squared so it can be compared with sqrMagnitude without a square root; 500 becomes 250000.
    /// </summary>
    private const float MinScrollSpeedBeforeSnappingToPositionSqrd = MinScrollSpeedBeforeSnappingToPosition * MinScrollSpeedBeforeSnappingToPosition;

    [SerializeField]
    private RectTransform m_viewportRectTransform = null;
    private RectTransform viewportRectTransform { get { return m_viewportRectTransform; } }

    [SerializeField]
    private RectTransform m_content = null;
    private RectTransform content { get { return m_content; } }

    [SerializeField]
    private GridLayoutGroup m_layoutGroup = null;
    private GridLayoutGroup layoutGroup { get { return m_layoutGroup; } }

    [SerializeField]
    private NumberedDeckRow m_numberedDeckRowPrefab = null;
    private NumberedDeckRow numberedDeckRowPrefab { get { return m_numberedDeckRowPrefab; } }

    [SerializeField]
    private DealsView m_dealsView = null;
    private DealsView dealsView {
        get {
            if (m_dealsView) {
                return m_dealsView;
            }
            else {
                return m_dealsView = GetComponent<DealsView>();
            }
        }
    }
    [SerializeField]
    private TMP_Text m_deckRangeText = null;
    private TMP_Text deckRangeText { get { return m_deckRangeText; } }

    /// <summary>
    /// Row data comes through the DealsView's current suit.
    /// </summary>
    private NumberedDeckDetails numberedDeckDetails { get { return dealsView.suitInfo.numberedDeckDetails; } }

    private ScrollRect m_scrollRect = null;
    private LinkedList<NumberedDeckRow> m_numberedDeckRows = new LinkedList<NumberedDeckRow>();
    private LinkedList<NumberedDeckRow> numberedDeckRows { get { return m_numberedDeckRows; } }
    private ScrollRect scrollRect {
        get {
            if (m_scrollRect) {
                return m_scrollRect;
            }
            else {
                return m_scrollRect = GetComponent<ScrollRect>();
            }
        }
    }

    /// <summary>
    /// One row step, cell height plus vertical spacing; for example, 200 + 20 = 220.
    /// </summary>
    private float layoutGroupSize { get { return layoutGroup.cellSize.y + layoutGroup.spacing.y; } }
    /// <summary>
    /// Index in numberedDeckDetails of the row shown by the first pooled row.
    /// </summary>
    private int topRowIndex { get; set; }
    private float lastScrollTime { get; set; }
    /// <summary>
    /// Combined offset of the layout and the content; recycling keeps it between 0 and one row
    /// step.
    /// </summary>
    private float yLayoutPosition {
        get {
            return layoutGroup.transform.localPosition.y + content.localPosition.y;
        }
    }

    private void Start()
    {
        InitializeEntries();
        UpdateDeckRangeText();
    }

    private void InitializeEntries()
    {
        // Forces layout so the viewport rect has its real size before rows are counted.
        Canvas.ForceUpdateCanvases();

        // For example, a 1000-high viewport with a 220 step gives 4 + 2 = 6, and the inclusive
        // loop creates 7 rows.
        int extraRowIndex = ((int)(viewportRectTransform.rect.size.y / layoutGroupSize)) + 2;

        for (int i = 0; i <= extraRowIndex; i++) {
            var deckRow = Instantiate(numberedDeckRowPrefab, layoutGroup.transform);
            numberedDeckRows.AddLast(deckRow);
        }

        topRowIndex = 0;
        SetTournamentViews();
    }

    private void UpdateDeckRangeText()
    {
        // Each row holds five decks, and the label spans two rows. With topRow 3 it reads "Decks
        // #16 - 25", with the upper number capped at MaxGames.
        var topRow = Mathf.RoundToInt(content.transform.localPosition.y / (layoutGroup.cellSize.y + layoutGroup.spacing.y));
        // Overscrolling above the top gives a negative row, which is clamped to 0.
        topRow = Mathf.Max(topRow, 0);
        deckRangeText.text = string.Format("Decks #{0} - {1}",
            5 * topRow + 1,
            Mathf.Min(5 * (2 + topRow), NumberedDecksManager.MaxGames));
    }

    private void SetTournamentViews()
    {
        UpdateSize();
        // This moves the content but leaves topRowIndex at 0; the recycling loop in the next
        // LateUpdate then shifts the rows down to match.
        UpdatePositionToLastSolved();

        var logicIndex = topRowIndex;
        foreach (var ndEntry in numberedDeckRows) {
            // Filling stops once there are no more data rows, so spare pooled rows are left
            // uninitialized.
            if (logicIndex >= numberedDeckDetails.rowCount) {
                break;
            }
            ndEntry.Initialize(numberedDeckDetails.GetRow(logicIndex));
            logicIndex++;
        }
    }

    private void LateUpdate()
    {
        UpdateSize();
        LerpPosition();
        UpdateTournamentViews();
        UpdateDeckRangeText();
    }

    private void UpdateSize()
    {
        // Height is the number of unlocked rows, rounded up; 23 unlocked games give 5 rows.
        content.sizeDelta = new Vector2(0, Mathf.CeilToInt(NumberedDecksManager.Instance.unlockedGames / 5f) * (layoutGroupSize));
    }

    private void UpdatePositionToLastSolved() {
        // Scrolls so the row before the highest solved deck's row is at the top. Deck 12 gives
        // ceil(2.4) - 1 = 2 steps, and deck 0 gives 0.
        content.localPosition = new Vector2(0, Mathf.Max(0, Mathf.CeilToInt(numberedDeckDetails.highestSolvedDeck / 5F) - 1) * layoutGroupSize);
    }


    private void LerpPosition()
    {
        // Fast flings are left alone; snapping starts only below 500 units per second.
        if (scrollRect.velocity.sqrMagnitude >= MinScrollSpeedBeforeSnappingToPositionSqrd) {
            return;
        }

        var position = content.localPosition;
        // The eased y is only used to derive a velocity. That velocity, (target - current) /
        // deltaTime, is blended into the ScrollRect, which then moves the content.
        position.y = Mathf.Lerp(position.y, layoutGroupSize * Mathf.Round(position.y / layoutGroupSize), 20f * Time.deltaTime);
        scrollRect.velocity = scrollRect.velocity.NewY(Mathf.Lerp(
            scrollRect.velocity.y,
            ((position.y - content.localPosition.y) / Time.deltaTime),
            5 * Time.deltaTime
        ));
    }

    private void UpdateTournamentViews()
    {
        // Content scrolled past the layout's top: the last pooled row moves to the front and shows
        // the previous data row. The layout then shifts up one step so nothing on screen jumps.
        while (yLayoutPosition < 0 && topRowIndex > 0) {
            var deckRow = numberedDeckRows.Last.Value;
            deckRow.transform.SetAsFirstSibling();
            numberedDeckRows.RemoveLast();
            numberedDeckRows.AddFirst(deckRow);
            topRowIndex--;
            deckRow.Initialize(numberedDeckDetails.GetRow(topRowIndex));
            layoutGroup.transform.localPosition += new Vector3(0, layoutGroupSize);
        }
        // Runs while more than one row lies above the view, moving the first row to the end. It
        // stops when the last pooled row reaches unlockedGames / 5 (integer division).
        while (yLayoutPosition > layoutGroupSize && topRowIndex + numberedDeckRows.Count - 1 < NumberedDecksManager.Instance.unlockedGames / 5) {
            var deckRow = numberedDeckRows.First.Value;
            deckRow.transform.SetAsLastSibling();
            numberedDeckRows.RemoveFirst();
            numberedDeckRows.AddLast(deckRow);
            topRowIndex++;
            deckRow.Initialize(numberedDeckDetails.GetRow(topRowIndex + numberedDeckRows.Count - 1));
            layoutGroup.transform.localPosition -= new Vector3(0, layoutGroupSize);
        }
    }

    public void Move(float distanceToMove)
    {
        // Cancels any running tween first so moves don't stack.
        LeanTween.cancel(scrollRect.content.gameObject);
        // Targets the nearest row boundary after moving distanceToMove rows. For example, y 450,
        // step 220 and distance 1 give round(670 / 220) = 3, so the target is 660.
        LeanTween.moveLocalY(scrollRect.content.gameObject, layoutGroupSize * Mathf.Round((scrollRect.content.transform.localPosition.y + distanceToMove * layoutGroupSize) / layoutGroupSize), 0.25f);
    }

    public void PositionUpdated(Vector2 position)
    {
        lastScrollTime = Time.time;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Removing first keeps repeated drags from adding the listener twice.
        scrollRect.onValueChanged.RemoveListener(PositionUpdated);
        scrollRect.onValueChanged.AddListener(PositionUpdated);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.onValueChanged.RemoveListener(PositionUpdated);
    }
}
