/// <summary>
/// Serializable pair of a string key and a string value, so Unity can store it.
/// </summary>
[System.Serializable]
public class TempDict
{
    public string key;
    public string value;
}
