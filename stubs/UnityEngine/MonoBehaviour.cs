// Stand-in for the Unity engine: MonoBehaviour, its messages and coroutines, and the player loop a host steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A script component. Its messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
    /// OnDestroy, ...) are found by name, private or not, and called by the player loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] private bool awoken, on, started;
        [NonSerialized] private Vector2 lastSize = new Vector2(float.NaN, 0);
        [NonSerialized] internal readonly List<Routine> coroutines = new List<Routine>();

        /// <summary>Runs the routine up to its first yield now, then once a frame, or after a WaitForSeconds.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.Resume(this, new Routine { body = routine });
        }

        /// <summary>Ends every coroutine this script runs.</summary>
        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        /// <summary>Awakes the script once its object is active, and enables or disables it to match.</summary>
        internal void Refresh()
        {
            if (destroyed || PlayerLoop.suspended > 0 || !gameObject.activeInHierarchy)
            {
                coroutines.Clear();
            }
            else if (!awoken)
            {
                awoken = true;
                PlayerLoop.Send(this, "Awake");
            }
            bool shouldBeOn = !destroyed && PlayerLoop.suspended == 0 && enabled && gameObject.activeInHierarchy;
            if (shouldBeOn != on)
            {
                on = shouldBeOn;
                PlayerLoop.Send(this, on ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Takes the script out of the loop: OnDisable, then OnDestroy if it was awake.</summary>
        internal void Stop()
        {
            destroyed = true;
            Refresh();
            if (awoken)
            {
                PlayerLoop.Send(this, "OnDestroy");
            }
            PlayerLoop.behaviours.Remove(this);
        }

        /// <summary>Start once, then the given message (Update, LateUpdate or OnGUI), for an enabled script on an active object.</summary>
        internal void Tick(string message)
        {
            if (!on)
            {
                return;
            }
            if (!started)
            {
                started = true;
                PlayerLoop.Send(this, "Start");
            }
            if (message == null)
            {
                return;
            }
            if (message == "Update" && transform is RectTransform rt && rt.rect.size != lastSize)
            {
                lastSize = rt.rect.size;
                PlayerLoop.Send(this, "OnRectTransformDimensionsChange");
            }
            PlayerLoop.Send(this, message);
        }
    }

    /// <summary>A running coroutine: it goes on at a later frame, not before the given time.</summary>
    internal sealed class Routine
    {
        internal IEnumerator body;
        internal int frame;
        internal float until;
    }

    /// <summary>Makes a coroutine wait the given time before it goes on.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The engine's frame loop, driven by the host: each Step runs the pending Starts, Update, the
    /// coroutines, LateUpdate, OnGUI, the pending Destroys and a scene load, in that order.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int suspended;
        internal static int sceneToLoad = -1;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit: the host should stop stepping.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame that lasted the given seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                b.Tick(null);
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                b.Tick("Update");
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                foreach (Routine routine in b.coroutines.ToArray())
                {
                    if (routine.frame < Time.frameCount && routine.until <= Time.time && b.coroutines.Remove(routine))
                    {
                        Resume(b, routine);
                    }
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                b.Tick("LateUpdate");
            }
            GUI.Pass(behaviours.ToArray());
            foreach (Object o in destroyQueue.ToArray())
            {
                destroyQueue.Remove(o);
                o.DestroyNow();
            }
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                SceneManagement.SceneManager.SceneBuilder?.Invoke(index);
            }
            Input.ButtonsDown.Clear();
            Input.KeysDown.Clear();
        }

        /// <summary>Sends a message such as OnApplicationFocus or OnApplicationPause to every live script.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                Send(b, message, args);
            }
        }

        /// <summary>Runs a coroutine to its next yield and keeps it while it has more to do.</summary>
        internal static void Resume(MonoBehaviour owner, Routine routine)
        {
            if (!owner.gameObject.activeInHierarchy || !Catch(routine.body.MoveNext))
            {
                return;
            }
            routine.frame = Time.frameCount;
            routine.until = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
            owner.coroutines.Add(routine);
        }

        /// <summary>The instance method of that name on the type or its bases, public or not.</summary>
        internal static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                {
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name);
                }
                messages[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Calls a message on a script; a thrown exception is logged and the loop goes on.</summary>
        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            MethodInfo m = Message(target.GetType(), message);
            if (m == null)
            {
                return;
            }
            Catch(() =>
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine)
                {
                    target.StartCoroutine(routine);
                }
                return true;
            });
        }

        private static bool Catch(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
                return false;
            }
        }
    }
}
