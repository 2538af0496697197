/// <summary>
/// Pairs a DItem with an amount, a probability and a ShowCase integer, all read-only after
/// construction. The constructor always overwrites the field defaults of 1 and 100, so those
/// defaults never survive.
/// </summary>
public class DMysteryItem
{
    private DItem _item;
    private int _showCase;
    public DMysteryItem(DItem item, int amount, float probability, int showCase)
    {
        _item = item;
        _amount = amount;
        _probability = probability;
        _showCase = showCase;
    }

    public DItem Item
    {
        get
        {
            return _item;
        }
    }

    private int _amount = 1;
    public int Amount
    {
        get
        {
            return _amount;
        }
    }

    private float _probability = 100;
    public float Probability
    {
        get
        {
            return _probability;
        }
    }

    public int ShowCase
    {
        get
        {
            return _showCase;
        }
    }
}
