/*
 * Runs queued coroutines one at a time on this object and tracks one customer-entry coroutine that
 * can be cancelled. AddCoroutineToLoad and StartLoadingCustomerToEnter append to coroutinesToRun.
 * They start LoadCoroutines only when loadingPanels shows no runner is active, and the runner then
 * drains the list in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Managers
{
    public class CoroutineRunner : MonoBehaviour
    {
        private bool loadingPanels;
        private IEnumerator customerToRunCoroutine;

        List<IEnumerator> coroutinesToRun = new List<IEnumerator>();


        public void AddCoroutineToLoad(IEnumerator coroutine)
        {
                coroutinesToRun.Add(coroutine);
                if (!loadingPanels)
                {
                        StartCoroutine(LoadCoroutines());
                }
        }

        private IEnumerator LoadCoroutines()
        {
                loadingPanels = true;

                // The flag is set before this one-frame wait, so anything added during the wait is
                // queued rather than starting a second runner.
                yield return null;

                while (coroutinesToRun.Count > 0)
                {
                        IEnumerator currentCoroutine = coroutinesToRun[0];

                        yield return StartCoroutine(currentCoroutine);

                        // Each item stays at the front of the list while it runs and is removed by
                        // reference once it finishes.
                        coroutinesToRun.Remove(currentCoroutine);
                }

                loadingPanels = false;
        }

        public void StartLoadingCustomerToEnter(IEnumerator coroutineToRun)
        {
                // Only one customer coroutine is tracked; further calls are ignored until
                // ClearLoadingCustomerCoroutine resets the field.
                if (customerToRunCoroutine == null)
                {
                        customerToRunCoroutine = coroutineToRun;
                        coroutinesToRun.Add(coroutineToRun);
                        // Starts a runner only when none is active, so runners never share the list.
                        if (!loadingPanels)
                        {
                                StartCoroutine(LoadCoroutines());
                        }
                }
        }

        public void StopLoadingCustomerToEnter()
        {
                if (customerToRunCoroutine != null)
                {
                        StopCoroutine(customerToRunCoroutine);
                        coroutinesToRun.Remove(customerToRunCoroutine);
                }
        }

        public void ClearLoadingCustomerCoroutine()
        {
                coroutinesToRun.Remove(customerToRunCoroutine);
                customerToRunCoroutine = null;
        }
    }
}
