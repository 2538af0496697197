using UnityEngine;

/// <summary>
/// Lazy singleton with no locking, so it is meant to be used from Unity's main thread.
/// </summary>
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
	/// Sends the level ID and star count as one game request. Parameters are added without clearing
	/// first, so anything left over from an earlier request goes out with them.
	/// </summary>
	public void AddChallengeCompleted(int levelID, int stars)
	{
		ServerCommunication.Instance.AddParams("cmd", "" + (int)ServerCommunication.eCommands.ChallengeCompleted);
		ServerCommunication.Instance.AddParams("l", levelID + "");
		ServerCommunication.Instance.AddParams("st", stars + "");
		
		ServerCommunication.Instance.StartGameRequest(OnChallengeCompletedAdded, OnChallengeCompletedAddedFailed, null);
	}	
	
	/// <summary>
	/// Both callbacks only log the outcome; the result is not retried or stored.
	/// </summary>
	private void OnChallengeCompletedAdded(ResponseMsg msg)
	{
		Debug.Log("MESSAGE - OnChallengeCompletedAdded");
	}
	
	private void OnChallengeCompletedAddedFailed(string error)
	{
		Debug.Log("MESSAGE - OnChallengeCompletedAddedFailed");
	}
};
