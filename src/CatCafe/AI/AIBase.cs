using CatCafe.Animators;
using CatCafe.Behaviours;

namespace CatCafe.AI
{
    /// <summary>
    /// The decision side of a behaviour: the behaviour ticks it and reports arrivals, and it drives
    /// the behaviour's animator and thought bubble. The defaults do nothing.
    /// </summary>
    public class AIBase
    {
        public BehaviourBase Behaviour;
        public IRenderer Animator;
        public ThoughtBubbleBase BehaviourThoughtBubble;

        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void BehaviourHasReachedTarget()
        {
        }

        /// <summary>
        /// A tap on a collectible that follows this AI's behaviour.
        /// </summary>
        public virtual void HandleCollectibleChildTapped()
        {
        }

        public virtual void SetMinigamesEnabled(bool enabled)
        {
        }

        public virtual void DisplayThoughtBubble()
        {
            BehaviourThoughtBubble.TryShow();
        }

        public void HideThoughtBubble()
        {
            BehaviourThoughtBubble.Hide();
        }

        /// <summary>
        /// Removes the handlers the AI added to managers; the behaviour calls it when destroyed.
        /// </summary>
        public virtual void Unsubscribe()
        {
        }

        /// <summary>
        /// Lets go of the behaviour: the handlers are removed and the references dropped, so a
        /// later tick or Unsubscribe finds no behaviour.
        /// </summary>
        public virtual void Release()
        {
            Unsubscribe();
            Behaviour = null;
            Animator = null;
            BehaviourThoughtBubble = null;
        }
    }
}
