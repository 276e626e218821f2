/*
 * Serializable record of one log entry: its stack trace, condition message and Unity LogType, all
 * set by the constructor.
 */
using System;
using System.Security.Cryptography;

[System.Serializable]
public class ErrorHolder 
{
    public string StackTrace;
    public string Condition;
    public UnityEngine.LogType TypeOfError;

    public ErrorHolder(string stackTrace, string condition, UnityEngine.LogType type)
    {
        StackTrace = stackTrace;
        Condition = condition;
        TypeOfError = type;
    }

}
