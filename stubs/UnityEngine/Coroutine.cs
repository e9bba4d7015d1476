// Stand-in for Unity 4's UnityEngine (not the real engine): Coroutine, YieldInstruction and WaitForSeconds.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Returned by StartCoroutine; yielding it waits until that coroutine has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;

        // What the coroutine last yielded and when, for deciding when it resumes.
        internal object waitingFor;
        internal float resumeAtTime;
        internal int lastRunFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
