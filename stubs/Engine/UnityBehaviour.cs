// Stand-in for Unity's engine API: MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }

        public static void print(object message) => Debug.Log(message);

        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            awoken = started = live = false;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        internal void Complete() => isDone = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal bool atEndOfFrame;
        internal int minFrame;
        Func<bool> until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool OwnerAlive => !owner.destroyed && (owner.gameObject == null || owner.gameObject.activeInHierarchy);

        internal bool Ready()
        {
            if (Time.frameCount < minFrame) return false;
            try { return until == null || until(); }
            catch (Exception e) { Debug.LogError(e.ToString()); done = true; return false; }
        }

        // Runs the routine up to its next yield and records what it waits for.
        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
            if (!more) { done = true; return; }

            object y = routine.Current;
            until = null;
            atEndOfFrame = false;
            minFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w:
                    float at = Time.time + w.seconds;
                    until = () => Time.time >= at;
                    break;
                case WaitForEndOfFrame _:
                    atEndOfFrame = true;
                    if (EngineHost.inFrame && !EngineHost.inEndOfFrame) minFrame = Time.frameCount;
                    break;
                case CustomYieldInstruction c:
                    until = () => !c.keepWaiting;
                    break;
                case AsyncOperation op:
                    until = () => op.isDone;
                    break;
                case Coroutine c:
                    until = () => c.done;
                    break;
                case IEnumerator nested:
                    var child = owner.StartCoroutine(nested);
                    if (child != null) until = () => child.done;
                    break;
            }
        }
    }
}
