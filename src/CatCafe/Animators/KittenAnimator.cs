/*
 * Extends the cat animator for kittens. After base setup it finds three named mesh renderers, and
 * on every tick it layers them by height so that lower kittens draw in front.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    public class KittenAnimator : CatAnimator
    {
        public KittenAnimator() : base(){ }

        public override void SetupAnimator(string skinName)
        {
            base.SetupAnimator(skinName);
            // Renderers are matched by exact GameObject name. Any other name is ignored, and a
            // later match with the same name replaces an earlier one.
            foreach (var mr in GetComponentsInChildren<MeshRenderer>())
            {
                switch (mr.name)
                {
                    case "Base":
                        BaseRenderer = mr;
                        break;
                    case "Head":
                        HeadRenderer = mr;
                        break;
                    case "L_Ear":
                        LEarRenderer = mr;
                        break;
                }

            }

            // A zero default mix makes the skeleton switch between animations without blending.
            SkeletonAnimation.SkeletonDataAsset.defaultMix = 0f;
            ReadyForStartup();
        }

        public override void Tick()
        {
            if (ShouldUpdateRendererSortingOrder && HeadRenderer != null)
            {
                // Order falls as y rises. At y = 2.35 the base and ear get -235 and the head gets
                // -234, so the head draws over them, and kittens lower on screen draw over higher
                // ones.
                BaseRenderer.sortingOrder = -(int)(transform.position.y * 100);
                HeadRenderer.sortingOrder = -(int)(transform.position.y * 100) + 1;
                LEarRenderer.sortingOrder = -(int)(transform.position.y * 100);
            }
        }
    }

}
