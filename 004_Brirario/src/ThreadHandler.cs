/*
 * Runs callbacks queued from any thread on Unity's main thread, draining the queue in FIFO order
 * every 0.1 seconds through InvokeRepeating. The single instance lives on a hidden GameObject that
 * is kept across scene loads. It is created lazily by Instance or InitThreadHandler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ThreadHandler : MonoBehaviour
{
    public class ActionToRun
    {
        public Action<string> dAction;
        public string parameters;
    }
    Queue<ActionToRun> actionsQueue = new Queue<ActionToRun>();

    static ThreadHandler _inst = null;
    public static ThreadHandler Instance
    {
        get
        {
            // Creating the GameObject uses the Unity API, so the first access belongs on the main
            // thread.
            if (_inst == null)
                InitThreadHandler();

            return _inst;
        }
    }

    public static void InitThreadHandler()
    {
        if (_inst != null) return;

        var obj = new GameObject("MainThreadExecuter");
        obj.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(obj);
        _inst = obj.AddComponent<ThreadHandler>();
    }

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        this.InvokeRepeating("RunActions", 0.1f, 0.1f);
    }

    public void HandleAction(ActionToRun action)
    {
        lock (actionsQueue)
        {
            actionsQueue.Enqueue(action);
        }
    }

    private void RunActions()
    {
        while (actionsQueue.Count > 0)
        {
            ActionToRun action;
            lock (actionsQueue)
            {
                action = actionsQueue.Dequeue();
            }

            // Null entries are skipped.
            if (action != null)
                action.dAction(action.parameters);
        }
    }
}
