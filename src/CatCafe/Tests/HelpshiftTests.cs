using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.Tests
{
    public class HelpshiftTests : MonoBehaviour
    {

        [Inject]
        private SupportManager _supportManager;

        public void OpenFAQ()
        {
            _supportManager.OpenFAQ();
        }

        public void TurnAttentionBadgesOn()
        {
            // a bit hacky, but simulates receiving notification of unread message to provide attention badges on the FAQ menu and messages in-game
            _supportManager.OnUnreadMessageCountUpdated.Invoke(1);
        }

        public void TurnAttentionBadgesOff()
        {
            // a bit hacky, but simulates receiving notification of no unread message to provide attention badges on the FAQ menu and messages in-game
            _supportManager.OnUnreadMessageCountUpdated.Invoke(0);
        }

    }

}
