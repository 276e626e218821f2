/*
 * Lets AI code show a kitten box open or closed by casting the shared Animator to
 * KittenBoxAnimator and forwarding the call, which swaps the box's sprite.
 */
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;

namespace CatCafe.AI
{
    public class KittenBoxAI : AIBase
    {
        public void PlayOpenBoxAnimation()
        {
            (Animator as KittenBoxAnimator).PlayOpenBoxAnimation();
        }

        public void PlayCloseBoxAnimation()
        {
            (Animator as KittenBoxAnimator).PlayCloseBoxAnimation();
        }
    }
}
