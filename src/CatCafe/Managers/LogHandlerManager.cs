/*
 * Keeps the last ten Unity log messages in memory. Zenject's injection call subscribes HandleLog
 * to Application.logMessageReceived. Each message is queued and the oldest is dropped once
 * MaxQueueLength is exceeded. GetLogs joins the messages oldest first, one per line, and stack
 * traces and log types are discarded.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class LogHandlerManager
    {
        public const int MaxQueueLength = 10;

        private Queue<string> _logQueue = new Queue<string>();

        [Inject]
        private void Initialize()
        {
            ListenForLogs();
        }

        private void ListenForLogs()
        {
            Application.logMessageReceived += HandleLog;
        }

        public void HandleLog(string log, string stackTrace, LogType type)
        {
            _logQueue.Enqueue(log);
            if(_logQueue.Count > MaxQueueLength)
            {
                _logQueue.Dequeue();
            }
        }

        public string GetLogs()
        {
            var logString = string.Empty;
            foreach(var logEntry in _logQueue)
            {
                logString += logEntry + "\n";
            }
            return logString;
        }
    }
}
