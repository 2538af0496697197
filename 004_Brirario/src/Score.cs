/// <summary>
/// One row of a social leaderboard.
/// </summary>
public class Score
{
    public SocialFriend friend;
    public long rank;
    public long score;

    public Score(SocialFriend friend, long rank, long score)
    {
        this.friend = friend;
        this.rank = rank;
        this.score = score;
    }
}
