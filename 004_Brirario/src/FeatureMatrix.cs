/// <summary>
/// What a social adapter's service offers.
/// </summary>
public class FeatureMatrix
{
    /// <summary>
    /// One flag per service feature; a false one means the adapter's service does not offer it.
    /// </summary>
    public bool achievements;
    public bool leaderboards;
    public bool notifications;
    public bool friends;
    public bool share;

    /// <summary>
    /// Arguments come in the same order as the fields they set.
    /// </summary>
    public FeatureMatrix(bool achievements, bool leaderboards, bool notifications, bool friends, bool share)
    {
        this.achievements = achievements;
        this.leaderboards = leaderboards;
        this.notifications = notifications;
        this.friends = friends;
        this.share = share;
    }
}
