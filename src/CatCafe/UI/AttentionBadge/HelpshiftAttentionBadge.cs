using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.AttentionBadge
{
    public class AttentionBadge : MonoBehaviour
    {
    }

    /// <summary>
    /// Shows the badge only while the support manager reports unread messages.
    /// </summary>
    public class HelpshiftAttentionBadge : AttentionBadge
    {
        private SupportManager _supportManager;
            
        [Inject]
        private void Initialise (SupportManager supportManager)
        {
            _supportManager = supportManager;
            // The handler is never removed here, so the manager keeps a reference to this badge
            // after it is destroyed.
            _supportManager.OnUnreadMessageCountUpdated += HandleUnreadMessageCountUpdated;

            // Starts hidden until the first count update arrives.
            gameObject.SetActive(false);
        }

        private void HandleUnreadMessageCountUpdated(int count)
        {
            if (count > 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
