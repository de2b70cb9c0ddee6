/*
 * A singleton MonoBehaviour that runs coroutines for callers that are not MonoBehaviours;
 * StartExtendedCoroutine can be yielded on to wait for completion, while the NoWait variant starts
 * and returns immediately.
 */
using UnityEngine;
using System.Collections;

namespace Extensions
{
    public class ExtensionCoroutine : Singleton<ExtensionCoroutine>
    {
        public IEnumerator StartExtendedCoroutine(IEnumerator enumerator)
        {
            yield return base.StartCoroutine(enumerator);
        }
        public void StartExtendedCoroutineNoWait(IEnumerator enumerator)
        {
            base.StartCoroutine(enumerator);
        }
    }
}
