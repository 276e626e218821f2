// Stand-in for CI.HttpClient.Core's IDispatcher: hands an action to the main thread.
using System;

namespace CI.HttpClient.Core
{
    public interface IDispatcher
    {
        void Enqueue(Action action);
    }
}
