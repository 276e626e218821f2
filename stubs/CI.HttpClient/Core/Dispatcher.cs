// Stand-in for CI.HttpClient.Core's Dispatcher: a component that runs queued actions on the main thread.
using System;
using UnityEngine;

namespace CI.HttpClient.Core
{
    public class Dispatcher : MonoBehaviour, IDispatcher
    {
        public void Enqueue(Action action)
        {
            EngineHost.Post(action);
        }
    }
}
