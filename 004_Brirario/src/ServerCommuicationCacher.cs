/*
 * Caches server results in memory for a fixed table of command codes, each with its own lifetime.
 * AddRequest prunes expired entries and then stores the result for a cached command. LoadRequest
 * looks for an entry with the same command and an equal parameter set, and returns its Hashtable
 * if it has not expired. Commands outside the table are never stored or served.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ServerCommucationCacheObject
{
	public DateTime expireTime;

	public Dictionary<string, string> parameters;

	public int command;

	public Hashtable ht;

	/// <summary>
	/// _timespan is read as {minutes, seconds} and needs at least two elements; {0, 5} expires five
	/// seconds after _date.
	/// </summary>
	public ServerCommucationCacheObject(int _command, Dictionary<string, string> _params, Hashtable _ht, DateTime _date, int[] _timespan)
	{
		command = _command;
		parameters = _params;
		ht = _ht;
		expireTime = _date.AddMinutes(_timespan[0]).AddSeconds(_timespan[1]);
	}
}
public class ServerCommuicationCacher
{
	private static ServerCommuicationCacher _ServerCommuicationCacher = null;

	/// <summary>
	/// Maps a command code to its lifetime {minutes, seconds}. Commands 1037 and 3010 live five
	/// minutes, and 3046 lives five seconds.
	/// </summary>
	private Dictionary<int, int[]> cachedRequests;

	private List<ServerCommucationCacheObject> requests;

	public static ServerCommuicationCacher Instance
	{
		get
		{
			if (_ServerCommuicationCacher == null)
			{
				_ServerCommuicationCacher = new ServerCommuicationCacher();
			}
			return _ServerCommuicationCacher;
		}
	}

	public ServerCommuicationCacher()
	{
		requests = new List<ServerCommucationCacheObject>();
		cachedRequests = new Dictionary<int, int[]>();
		cachedRequests.Add(1037, new int[2] { 5, 0 });
		cachedRequests.Add(3010, new int[2] { 5, 0 });
		cachedRequests.Add(3046, new int[2] { 0, 5 });
	}

	private void DoCleanUp()
	{
		for (int num = requests.Count - 1; num >= 0; num--)
		{
			if (requests[num].expireTime < DateTime.Now)
			{
				requests.RemoveAt(num);
			}
		}
	}

	/// <summary>
	/// Existing entries are not replaced: a second result for the same command and parameters is
	/// appended, and LoadRequest uses the first match in insertion order.
	/// </summary>
	public void AddRequest(int command, Dictionary<string, string> _params, Hashtable _result)
	{
		if (cachedRequests.ContainsKey(command))
		{
			DoCleanUp();
			ServerCommucationCacheObject serverCommucationCacheObject = new ServerCommucationCacheObject(command, _params, _result, DateTime.Now, cachedRequests[command]);
			requests.Add(serverCommucationCacheObject);
		}
	}

	public bool LoadRequest(int command, Dictionary<string, string> _params, out Hashtable _result)
	{
		_result = null;
		if (!cachedRequests.ContainsKey(command))
		{
			return false;
		}
		DateTime now = DateTime.Now;
		bool result = false;
		ServerCommucationCacheObject serverCommucationCacheObject = null;
		foreach (ServerCommucationCacheObject request in requests)
		{
			// Parameters match only when the counts are equal and every key maps to an ordinally
			// equal value, so key order does not matter but case does.
			if (request.command == command && request.parameters.Count == _params.Count)
			{
				result = true;
				foreach (KeyValuePair<string, string> item in _params)
				{
					if (!request.parameters.ContainsKey(item.Key) || !request.parameters[item.Key].Equals(item.Value, StringComparison.Ordinal))
					{
						result = false;
						break;
					}
				}
				if (result)
				{
					// An expired match is removed and reported as a miss. Removing inside the
					// foreach works only because the loop breaks straight after.
					if (request.expireTime < now)
					{
						result = false;
						requests.Remove(request);
						break;
					}
					serverCommucationCacheObject = request;
					break;
				}
			}
		}
		if (result)
		{
			_result = serverCommucationCacheObject.ht;
		}
		return result;
	}
}
