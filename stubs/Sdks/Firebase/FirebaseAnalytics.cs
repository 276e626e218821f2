// Stand-in for Firebase Analytics (Firebase.Analytics): events and user properties are logged, nothing is sent.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly string Value;

        /// <summary>
        /// Only string values are accepted here; Firebase's Parameter also has constructors for
        /// long and double values.
        /// </summary>
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void SetUserId(string userId)
        {
            Debug.Log("Firebase: SetUserId " + userId);
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("Firebase: SetUserProperty " + name + "=" + property);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase: LogEvent " + name + " {" + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value)) + "}");
        }
    }
}
