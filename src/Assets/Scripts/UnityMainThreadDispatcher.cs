using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Runs queued work on the main thread from Update. The queue is static, so it is shared by every
/// instance.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{

	public void Update ()
	{
		// Actions run while the lock is held, so other threads block on Enqueue until the queue is
		// drained. An action that enqueues from the main thread re-enters the lock, and its item
		// runs in this same loop.
		lock (_executionQueue){
            
			while (_executionQueue.Count > 0){
				_executionQueue.Dequeue().Invoke();
			}
		}
	}

    /// <summary>
    /// Locks the queue and adds the IEnumerator to the queue
    /// </summary>
    /// <param name="action">IEnumerator function that will be executed from the main thread.</param>
    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue){
            _executionQueue.Enqueue(() => {
                StartCoroutine(action);
            });
        }
    }

    /// <summary>
    /// Locks the queue and adds the Action to the queue
    /// </summary>
    /// <param name="action">function that will be executed from the main thread.</param>
    public void Enqueue(Action action)
    {
        // Wrapping the action in a coroutine sends both overloads through StartCoroutine. The
        // action body runs inside that call, before the first yield.
        Enqueue(ActionWrapper(action));
    }

    IEnumerator ActionWrapper(Action a)
    {
        a();
        yield return null;
    }


    static readonly Queue<Action> _executionQueue = new Queue<Action>();


    public static bool Exists(){
        return _instance != null;
    }

    public static UnityMainThreadDispatcher Instance(){

        if (!Exists ()) {
			throw new Exception ("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
		}
		return _instance;
	}
	

    /// <summary>
    /// The first instance survives scene loads; later duplicates destroy their whole GameObject.
    /// </summary>
    void Awake()
    {
        if(_instance != null)
        {
            Destroy(this.gameObject);
        } else
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
        }
    }
    
	private static UnityMainThreadDispatcher _instance = null;
}
