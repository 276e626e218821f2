/*
 * On tap, spawns a floating text from the injected factory with the TOOLTIP_COMING_SOON key at the
 * button's position, passing 2.5 as the third argument.
 */
using UnityEngine;
using CatCafe.UI.Effects;
using Zenject;

namespace CatCafe.UI.UIButton
{
    public class ComingSoonButton : MonoBehaviour 
    {
        private FloatyTextBehaviour.Factory _comingSoonFactory;

        [Inject]
        private void Initialise(FloatyTextBehaviour.Factory comingSoonFactory)
        {
            _comingSoonFactory = comingSoonFactory;
        }

        public void ComingSoonTapped()
        {
            _comingSoonFactory.Create("TOOLTIP_COMING_SOON", transform.position, 2.5f);
        }
    }
}
