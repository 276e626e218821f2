using CatCafe.Behaviours;
using CatCafe.Enums;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Makes the thought bubbles that float over cats, customers and minigame prompts, and sets
    /// what they show.
    /// </summary>
    public class ThoughtBubbleManager
    {
        private ThoughtBubble.Factory _thoughtBubbleFactory;
        private VIPThoughtBubble.Factory _vipThoughtBubbleFactory;

        [Inject]
        void Initialise(ThoughtBubble.Factory thoughtBubbleFactory, VIPThoughtBubble.Factory vipThoughtBubbleFactory)
        {
            _thoughtBubbleFactory = thoughtBubbleFactory;
            _vipThoughtBubbleFactory = vipThoughtBubbleFactory;
        }

        /// <summary>
        /// A plain bubble with its attention icon off; callers give it an icon, traits or an
        /// alert later.
        /// </summary>
        public ThoughtBubble CreateEmptyThoughtBubble(BehaviourBase behaviour)
        {
            ThoughtBubble thoughtBubble = _thoughtBubbleFactory.Create(behaviour);
            thoughtBubble.SetIconActive(false);
            return thoughtBubble;
        }

        public VIPThoughtBubble CreateVIPThoughtBubble(BehaviourBase behaviour)
        {
            return _vipThoughtBubbleFactory.Create(behaviour);
        }

        /// <summary>
        /// Swaps what the bubble shows for the attention icon, e.g. while its owner waits for a
        /// minigame.
        /// </summary>
        public void SetThoughtBubbleAlert(ThoughtBubbleBase thoughtBubble)
        {
            thoughtBubble.SetAlert(true);
        }

        public void SetupTraitsForThoughtBubble(ThoughtBubbleBase thoughtBubble, CatTrait[] traits)
        {
            thoughtBubble.SetupTraits(traits);
        }
    }
}
