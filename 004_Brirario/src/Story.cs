using System.Collections.Generic;

/// <summary>
/// A tutorial story: who tells it and its lines, shown one after another.
/// </summary>
public class Story
{
    public eCharacterId Character;
    public List<string> Description;

    public Story(eCharacterId character, List<string> description)
    {
        Character = character;
        Description = description;
    }
}
