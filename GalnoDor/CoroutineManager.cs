/*
 * Component that runs a callback after a wait. Each public helper starts a coroutine on this
 * object that yields one wait and then invokes the callback once. Because the coroutines belong to
 * this component, destroying or deactivating its GameObject stops pending callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GalnoDor
{
    public class CoroutineManager : MonoBehaviour
    {
        #region Public methods

        public Coroutine WaitOneFrameThenCall(Action callback)
        {
            // default(IEnumerator) is null, so the coroutine yields null and the callback runs on
            // the next frame.
            return WaitThenCall(default(IEnumerator), callback);
        }

        public Coroutine WaitUntilThenCall(Func<bool> predicate, Action callback)
        {
            // WaitUntil, WaitWhile and WaitForSecondsRealtime are custom yield instructions that
            // implement IEnumerator, so they take the public IEnumerator overload; only
            // WaitForSeconds reaches the private YieldInstruction one.
            return WaitThenCall(new WaitUntil(predicate), callback);
        }

        public Coroutine WaitWhileThenCall(Func<bool> predicate, Action callback)
        {
            return WaitThenCall(new WaitWhile(predicate), callback);
        }

        public Coroutine WaitForSecondsRealtimeThenCall(float seconds, Action callback)
        {
            return WaitThenCall(new WaitForSecondsRealtime(seconds), callback);
        }

        public Coroutine WaitForSecondsThenCall(float seconds, Action callback)
        {
            return WaitThenCall(new WaitForSeconds(seconds), callback);
        }

        public Coroutine WaitThenCall(IEnumerator enumerator, Action callback)
        {
            return StartCoroutine(WaitThenCallCoroutine(enumerator, callback));
        }

        #endregion

        #region Private methods

        private Coroutine WaitThenCall(YieldInstruction instruction, Action callback)
        {
            return StartCoroutine(WaitThenCallCoroutine(instruction, callback));
        }

        private IEnumerator WaitThenCallCoroutine(YieldInstruction instruction, Action callback)
        {
            yield return instruction;
            callback();
            yield break;
        }

        private IEnumerator WaitThenCallCoroutine(IEnumerator iEnumerator, Action callback)
        {
            yield return iEnumerator;
            callback();
            yield break;
        }

        #endregion
    }
}
