// Stand-in for the UTNotifications SDK (UTNotifications.Manager, local notifications): nothing is shown; scheduling and cancelling are logged.
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        private static readonly Manager _instance = new Manager();

        public static Manager Instance
        {
            get { return _instance; }
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            Debug.LogFormat("UTNotifications: notification {0} \"{1}: {2}\" scheduled in {3} s", id, title, text, triggerInSeconds);
        }

        public void CancelAllNotifications()
        {
            Debug.Log("UTNotifications: all notifications cancelled");
        }
    }
}
