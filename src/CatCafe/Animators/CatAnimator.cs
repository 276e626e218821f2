using System.Collections.Generic;
using System.Reflection;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using Spine.Unity;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// Spine animator for cats. The body, head and left ear are separate renderers so the head and
    /// ear can draw over whatever the cat is held by or sits on; with a ReferenceBehaviour set, the
    /// cat sorts from that behaviour's position instead of its own.
    /// </summary>
    public class CatAnimator : AnimatorBase
    {
        private const int HEAD_OFFSET_DEFAULT = 2;
        private const int L_EAR_OFFSET_DEFAULT = 1;

        public MeshRenderer HeadRenderer;
        public MeshRenderer LEarRenderer;

        public int HeadRendererOffset = HEAD_OFFSET_DEFAULT;
        public int LEarRendererOffset = L_EAR_OFFSET_DEFAULT;

        public BehaviourBase ReferenceBehaviour;

        public ItemInstance ItemInstance;

        /// <summary>
        /// The skin names the cat's look inside the shared cat skeleton.
        /// </summary>
        public virtual void SetupAnimator(string skinName)
        {
            SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            SkeletonAnimation.initialSkinName = skinName;
            SkeletonAnimation.Initialize(true);
            _animationState = SkeletonAnimation.AnimationState;

            _modesToPoses = new Dictionary<AnimationMode, string[]>()
            {
                { AnimationMode.Idle,           new string[]{"Idle"} },
                { AnimationMode.Stand_Idle,     new string[]{"Idle"} },
                { AnimationMode.Walking,        new string[]{"Walk"} },
                { AnimationMode.Running,        new string[]{"Run"} },
                { AnimationMode.Sitting_Floor,  new string[]{"Sit_Idle"} },
                { AnimationMode.Sleeping,       new string[]{"Sleep_Idle"} },
                { AnimationMode.Sad,            new string[]{"Idle_Sad"} },
                { AnimationMode.Jumping_Down,   new string[]{"Idle"} },
                { AnimationMode.Dragging,       new string[]{"Drag"} },
                { AnimationMode.Carrying,       new string[]{"Stand_Hold"} },
                { AnimationMode.Interacting,    new string[]{"Int_Scratch_Pole"} }
            };
            // Jumping down plays once, then the cat stands.
            _modesToPres = new Dictionary<AnimationMode, string[]>()
            {
                { AnimationMode.Jumping_Down,   new string[]{"Jump_Down"} }
            };

            foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
            {
                switch (meshRenderer.name)
                {
                    case "Base":
                        BaseRenderer = meshRenderer;
                        break;
                    case "Head":
                        HeadRenderer = meshRenderer;
                        break;
                    case "L_Ear":
                        LEarRenderer = meshRenderer;
                        break;
                }
            }

            ResetRendererSortingOrders();
            SetMode(AnimationMode.Idle);

            ReadyForStartup();
        }

        /// <summary>
        /// Each true flag names an animation of the cat's personality: the Sit_ ones become the
        /// floor-sitting poses, the Sleep_ ones the sleeping poses, and the rest (Stretch, Pers_)
        /// the idle tick variants. Null keeps the defaults.
        /// </summary>
        public void SetPersonalityAnimations(PersonalityAnimationsData animations)
        {
            if (animations == null)
            {
                return;
            }

            List<string> sits = new List<string>();
            List<string> sleeps = new List<string>();
            List<string> idleTicks = new List<string>();
            foreach (FieldInfo field in typeof(PersonalityAnimationsData).GetFields())
            {
                if (field.FieldType != typeof(bool) || !(bool)field.GetValue(animations))
                {
                    continue;
                }

                if (field.Name.StartsWith("Sit_"))
                {
                    sits.Add(field.Name);
                }
                else if (field.Name.StartsWith("Sleep_"))
                {
                    sleeps.Add(field.Name);
                }
                else
                {
                    idleTicks.Add(field.Name);
                }
            }

            if (sits.Count > 0) _modesToPoses[AnimationMode.Sitting_Floor] = sits.ToArray();
            if (sleeps.Count > 0) _modesToPoses[AnimationMode.Sleeping] = sleeps.ToArray();
            _posesToTicks["Idle"] = idleTicks;
        }

        /// <summary>
        /// Sets the extra order the whole cat draws at, e.g. 1 puts it between a box's back and
        /// front.
        /// </summary>
        public void OffsetSortingOrder(int offset)
        {
            _sortingLayerOffset = offset;
        }

        public override void UpdateRendererSortingOrders()
        {
            Vector2 position = ReferenceBehaviour != null ? ReferenceBehaviour.transform.position : transform.position;
            int sortingOrder = CalculateSortingOrderFromCoordinate(position) + _sortingLayerOffset;

            BaseRenderer.sortingOrder = sortingOrder;
            HeadRenderer.sortingOrder = sortingOrder + HeadRendererOffset;
            LEarRenderer.sortingOrder = sortingOrder + LEarRendererOffset;
        }

        public override void ResetRendererSortingOrders()
        {
            base.ResetRendererSortingOrders();

            HeadRendererOffset = HEAD_OFFSET_DEFAULT;
            LEarRendererOffset = L_EAR_OFFSET_DEFAULT;
        }
    }
}
