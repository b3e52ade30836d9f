using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Queues actions from any thread and runs them in Update on the main thread.
/// </summary>
public class MainThreadHandler :  MonoBehaviour {
	
	static private MainThreadHandler _instance = null;
	static public MainThreadHandler Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("MainThreadHandler");
				go.AddComponent<MainThreadHandler>();
			}
			return _instance;
		}
	}
	
	private readonly object actionsLock = new object();
	private readonly Queue<Action> actions = new Queue<Action>();
	

	void Awake () {
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad( this );
		} else {
			Destroy( this );
		}
	}
	
	void Update () {
		// Actions run while the lock is held. An action that calls Enqueue from the main thread
		// still succeeds, because the lock is re-entrant, and that action runs in the next Update.
		lock (actionsLock) {
			for (int n = actions.Count; n > 0; n--) {
				Action action = actions.Dequeue();
				action();
			}
		}
	}
	
	public void Enqueue(Action action) {
		lock (actionsLock) {
			actions.Enqueue(action);
		}
	}
}
