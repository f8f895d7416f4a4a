/*
 * Runs IEnumerator routines on one hidden MonoBehaviour, so plain objects can start, pause,
 * resume, restart and stop them. CreateTask creates the TaskManager GameObject the first time it
 * is called, keeps it in a static field, and wraps the routine in a TaskState. Start must then be
 * called on that state, and it relies on the singleton that CreateTask set up. The wrapper steps
 * the routine itself and checks the pause, restart and running flags before each step.
 */
using System.Collections;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace SoltaVex.Citizens.CustomCoroutine
{
	#region routines
	internal class TaskManager : MonoBehaviour
	{
	    private static TaskManager singleton;

	    public class TaskState
	    {
	        public delegate void FinishedHandler (bool manual);
	        public event FinishedHandler Finished;
	        public IEnumerator Coroutine;
	        private bool _stopped;
	        private bool _restart;

	        public bool Running { get; private set; }

	        public bool Paused { get; private set; }

	        public TaskState (IEnumerator c)
	        {
	            Coroutine = c;
	        }

	        public void Start ()
	        {
	            Running = true;
	            _stopped = false;
	            singleton.StartCoroutine(CallWrapper());
	        }

	        public void Stop ()
	        {
	            _stopped = true;
	            Running = false;
	        }

	        public void Pause ()
	        {
	            Paused = true;
	        }

	        public void Continue ()
	        {
	            Paused = false;
	        }

	        public void Restart ()
	        {
	            _restart = true;
	        }

	        private IEnumerator CallWrapper ()
	        {
	            // The first yield delays the first step by one frame, so a Pause, Restart or Stop
	            // issued right after Start takes effect before the routine runs.
	            yield return null;
	            IEnumerator e = Coroutine;
	            while (Running)
	            {
	                if (Paused)
	                {
	                    yield return null;
	                }
	                else if (_restart)
	                {
	                    _restart = false;
	                    if (e != null) e.Reset();
	                }
	                else
	                {
	                    // If Coroutine is replaced while the task runs, the next step continues
	                    // with the new routine.
	                    if (e != Coroutine)
	                    {
	                        e = Coroutine;
	                    }

	                    if (e != null && e.MoveNext())
	                    {
	                        yield return e.Current;
	                    }
	                    else
	                    {
	                        Running = false;
	                    }
	                }
	            }
	            // Finished gets true when Stop ended the loop, and false when the routine ran out
	            // on its own.
	            if (Finished != null) Finished(_stopped);
	        }
	    }

	    public static TaskState CreateTask (IEnumerator coroutine)
	    {
	        if (singleton != null)
	        {
	            return new TaskState(coroutine);
	        }

	        var go = new GameObject("TaskManager");
	        singleton = go.AddComponent<TaskManager>();
	        return new TaskState(coroutine);
	    }
	}
	#endregion
}
