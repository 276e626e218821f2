/*
 * Builds a DoorAI on Start, installs it as this behaviour's AI and hands it the DoorAnimator found
 * on this object or its children.
 */
using CatCafe.Animators;
using CatCafe.AI;

namespace CatCafe.Behaviours
{
    public class DoorBehaviour : BehaviourBase
    {
        /*
         * Unity lifecycle methods start here
         */
        protected override void Start()
        {
            DoorAI _doorAI     = new DoorAI();
            this.AI            = _doorAI;

            DoorAnimator doorAnimator = GetComponentInChildren<DoorAnimator>();
            _doorAI.Animator   = doorAnimator;
        }
    }
}
