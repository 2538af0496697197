/*
 * Links a scene character to its static data. On Awake it looks up the CharacterInfo with the
 * matching ID, and that info decides whether the character is unlocked by the player's completed
 * levels.
 */
using UnityEngine;

public class Character : MonoBehaviour {
	public eCharacterId CharacterId;
	public Sprite CharacterPic;
	
	public CharacterInfo Info;
	
	public void Awake()
	{
		Info = CharacterInfo.GetCharacterInfo(CharacterId);
	}
}

public class CharacterInfo
{
	public eCharacterId ID;
	public eTier Tier;
	public string Name;
	public int RequiredLevelId;
	
	public CharacterInfo(eCharacterId id, eTier tier, string name, int requiredLevelId)
	{
		this.ID = id;
		this.Tier = tier;
		this.Name = name;
		this.RequiredLevelId = requiredLevelId;
	}
	
	public static CharacterInfo GetCharacterInfo(eCharacterId characterId)
	{
		// Linear search of the shared list: null entries are skipped, the first match wins, and
		// null comes back when nothing matches.
		for (int i = 0; i < CharacterDatas.CharacterInfos.Count; ++i)
		{
			if (CharacterDatas.CharacterInfos[i] != null && CharacterDatas.CharacterInfos[i].ID == characterId)
			{
				return CharacterDatas.CharacterInfos[i];
			}
		}
		
		return null;
	}
	
	public bool IsUnlocked()
	{
		// A RequiredLevelId of 0 means no level has to be completed.
		return (RequiredLevelId == 0 || User.Me.IsLevelCompleted(Tier, RequiredLevelId));
	}
}
