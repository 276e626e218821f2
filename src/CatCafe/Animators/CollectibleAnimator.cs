/*
 * Gives collectibles an animator with no animation data: SetupAnimator fills the three base lookup
 * tables with empty maps, then marks the animator ready for startup.
 */
using System.Collections.Generic;
using CatCafe.Enums;

namespace CatCafe.Animators
{
    public class CollectibleAnimator : AnimatorBase
    {
        public void SetupAnimator()
        {
            _modesToPoses = new Dictionary<AnimationMode, string[]>();
            _posesToTicks = new Dictionary<string, List<string>>();
            _modesToPres = new Dictionary<AnimationMode, string[]>();
            
            ReadyForStartup();
        }
    }
}
