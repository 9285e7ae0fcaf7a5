// Stand-in for UnityEngine.MonoBehaviour: messages, coroutines and Invoke by method name, run by
// the frames that Host drives.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;

        internal bool _started;

        internal object Call(string methodName, params object[] args) =>
            GetType().GetMethod(methodName, ANY)?.Invoke(this, ANY, null, args, null);

        public void StartCoroutine(IEnumerator routine) => Host.Run(new Host.Routine { owner = this, body = routine });

        /// <summary>
        /// A name with no such method leaves the body null, so the first step throws; Unity logs an
        /// error instead.
        /// </summary>
        public void StartCoroutine(string methodName) =>
            Host.Run(new Host.Routine { owner = this, name = methodName, body = (IEnumerator)Call(methodName) });

        public void StartCoroutine(string methodName, object value) =>
            Host.Run(new Host.Routine { owner = this, name = methodName, body = (IEnumerator)Call(methodName, value) });

        public void StopCoroutine(string methodName) => Host._routines.ForEach(r => r.stopped |= r.owner == this && r.name == methodName);

        public void StopAllCoroutines() => Host._routines.ForEach(r => r.stopped |= r.owner == this);

        public void Invoke(string methodName, float time) =>
            Host._calls.Add(new Host.Call { owner = this, name = methodName, time = Host._now + time });

        public void CancelInvoke(string methodName) => Host._calls.RemoveAll(c => c.owner == this && c.name == methodName);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }
}
