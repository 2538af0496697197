/// <summary>
/// How many times a challenge level was completed with a given number of stars.
/// </summary>
public class ChallengeComplete
{
    public int LevelID;
    public int Stars;
    public int Count;

    public ChallengeComplete(int levelID, int stars, int count)
    {
        LevelID = levelID;
        Stars = stars;
        Count = count;
    }
}
