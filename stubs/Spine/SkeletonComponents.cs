// Stand-in for spine-unity (namespace Spine.Unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic and the inspector attributes; the components hold a skeleton and play its AnimationState each frame, drawing nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class AtlasAsset : UnityEngine.Object
    {
        public Material[] materials = { new Material("Spine Atlas Material") };
    }

    /// <summary>A skeleton's data. Spine's is a ScriptableObject read from a skeleton file; here no file is read.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public AtlasAsset[] atlasAssets = { new AtlasAsset() };
        public float defaultMix;

        // What the skeleton file would declare: bone and slot names, and animation lengths in seconds
        // (an animation not listed lasts DefaultAnimationDuration).
        public List<string> BoneNames = new List<string> { "root" };
        public List<string> SlotNames = new List<string>();
        public Dictionary<string, float> AnimationDurations = new Dictionary<string, float>();
        public float DefaultAnimationDuration = 1f;

        [NonSerialized]
        SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = new SkeletonData(BoneNames, SlotNames, AnimationDurations, DefaultAnimationDuration);
            }
            return _skeletonData;
        }

        internal AnimationStateData GetAnimationStateData()
        {
            return new AnimationStateData(GetSkeletonData(false)) { DefaultMix = defaultMix };
        }

        /// <summary>A component built without data gets a blank asset of its own.</summary>
        internal static SkeletonDataAsset Blank(string name)
        {
            return new SkeletonDataAsset { name = name + " SkeletonData" };
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;

        [NonSerialized]
        public Skeleton skeleton;

        [NonSerialized]
        public readonly List<Slot> separatorSlots = new List<Slot>();

        public SkeletonDataAsset SkeletonDataAsset
        {
            get
            {
                Initialize(false);
                return skeletonDataAsset;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds the skeleton from the data asset (again if <paramref name="overwrite"/>), with the initial skin.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite)
            {
                return;
            }
            if (skeletonDataAsset == null)
            {
                skeletonDataAsset = Spine.Unity.SkeletonDataAsset.Blank(name);
            }
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized]
        public Spine.AnimationState state;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>Plays the animation state on by deltaTime seconds.</summary>
        public void Update(float deltaTime)
        {
            if (state != null)
            {
                state.Update(deltaTime);
            }
        }
    }

    /// <summary>A skeleton drawn as a UI graphic; here it holds its animation state and plays it each frame.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized]
        Spine.AnimationState _state;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (_state == null)
                {
                    if (skeletonDataAsset == null)
                    {
                        skeletonDataAsset = Spine.Unity.SkeletonDataAsset.Blank(name);
                    }
                    _state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
                }
                return _state;
            }
        }

        public void Update()
        {
            if (_state != null)
            {
                _state.Update(Time.deltaTime);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
        public SpineSkin(string dataField = "", string skeletonDataField = "", bool defaultAsEmptyString = false, bool fallbackToTextField = false)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAttachment : Attribute
    {
    }
}
