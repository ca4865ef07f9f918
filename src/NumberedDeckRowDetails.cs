/// <summary>
/// Fixed description of one grid row: the owning DealsView, the first deck index and how many
/// decks, at most five, the row shows.
/// </summary>
public class NumberedDeckRowDetails
{
    public NumberedDeckRowDetails(DealsView dealsView, int startDeckIndex, int count)
    {
        this.dealsView = dealsView;
        this.startDeckIndex = startDeckIndex;
        this.count = count;
    }

    public DealsView dealsView
    {
        get;private set;
    }

    public int startDeckIndex
    {
        get;private set;
    }

    public int count
    {
        get;private set;
    }
}
