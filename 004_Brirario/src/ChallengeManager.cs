/*
 * Keeps one shared, lazily created record of challenge completions, counted per level and star
 * count, and reports each new completion to the game server. The request starts first and the
 * local count goes up at once, without waiting for the reply. Both reply handlers only log.
 */
using UnityEngine;

public class ChallengeManager
{
	private static ChallengeManager _instance = null;
	
	public static ChallengeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ChallengeManager();
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Completions per challenge level and star count.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<int, ChallengeComplete> completes = new System.Collections.Generic.Dictionary<int, ChallengeComplete>();

	/// <summary>
	/// How often the level was completed with the given stars; null when never.
	/// </summary>
	public ChallengeComplete GetChallengeComplete(int levelID, int stars)
	{
		ChallengeComplete cc;
		// Level and stars share one integer key: level 3 with 2 stars gives 3 * 10 + 2 = 32.
		return completes.TryGetValue(levelID * 10 + stars, out cc) ? cc : null;
	}

	public void AddChallengeCompleted(int levelID, int stars)
	{
		ServerCommunication.Instance.AddParams("cmd", "" + (int)ServerCommunication.eCommands.ChallengeCompleted);
		ServerCommunication.Instance.AddParams("l", levelID + "");
		ServerCommunication.Instance.AddParams("st", stars + "");
		
		ServerCommunication.Instance.StartGameRequest(OnChallengeCompletedAdded, OnChallengeCompletedAddedFailed, null);

		// The local tally changes whether or not the request later succeeds.
		ChallengeComplete cc = GetChallengeComplete(levelID, stars);
		if (cc == null)
		{
			completes[levelID * 10 + stars] = new ChallengeComplete(levelID, stars, 1);
		}
		else
		{
			cc.Count++;
		}
	}	
	
	private void OnChallengeCompletedAdded(ResponseMsg msg)
	{
		Debug.Log("MESSAGE - OnChallengeCompletedAdded");
	}
	
	private void OnChallengeCompletedAddedFailed(string error)
	{
		Debug.Log("MESSAGE - OnChallengeCompletedAddedFailed");
	}
};
