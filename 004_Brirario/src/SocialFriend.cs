/// <summary>
/// A player as a social adapter knows them (the signed-in player or a friend).
/// </summary>
public class SocialFriend
{
    public string name;
}
