// Stand-in for the Spine runtime (namespace Spine): skeleton data, skeleton, bones, slots, skins and attachments, held as plain values (no pose is computed, nothing is drawn).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        readonly List<T> _items = new List<T>();

        internal void Add(T item)
        {
            _items.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        /// <summary>Seconds.</summary>
        public float Duration { get; set; }
    }

    public class BoneData
    {
        internal BoneData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A bone in its setup pose at the skeleton's origin (nothing moves it), in skeleton space.</summary>
    public class Bone
    {
        internal Bone(BoneData data)
        {
            Data = data;
        }

        public BoneData Data { get; private set; }

        public float WorldX
        {
            get { return 0f; }
        }

        public float WorldY
        {
            get { return 0f; }
        }
    }

    public class Slot
    {
        internal readonly string name;

        internal Slot(string name)
        {
            this.name = name;
        }
    }

    /// <summary>An image on a slot; the stand-in keeps what it was remapped to.</summary>
    public class Attachment
    {
        internal readonly string name;
        internal Sprite sprite;
        internal Material material;

        internal Attachment(string name)
        {
            this.name = name;
        }

        internal Attachment Copy()
        {
            return (Attachment)MemberwiseClone();
        }
    }

    public class Skin
    {
        internal readonly string name;
        internal readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public Skin(string name)
        {
            this.name = name;
        }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        /// <summary>The attachment for a slot and name, or null.</summary>
        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment found;
            attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out found);
            return found;
        }
    }

    /// <summary>
    /// What a skeleton file declares: bones, slots, skins, animations. No file is read: the bones and slots
    /// are the names its SkeletonDataAsset lists; any skin or animation name asked for exists (a skin starts
    /// empty; an animation lasts the asset's listed duration, or its default duration).
    /// </summary>
    public class SkeletonData
    {
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly List<string> slots;
        readonly IDictionary<string, float> _durations;
        readonly float _defaultDuration;
        readonly Dictionary<string, Skin> _skins = new Dictionary<string, Skin>();
        readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        internal SkeletonData(IEnumerable<string> boneNames, IEnumerable<string> slotNames, IDictionary<string, float> durations, float defaultDuration)
        {
            foreach (string name in boneNames)
            {
                bones.Add(new BoneData(name));
            }
            slots = new List<string>(slotNames);
            _durations = durations;
            _defaultDuration = defaultDuration;
        }

        public Skin FindSkin(string skinName)
        {
            Skin skin;
            if (!_skins.TryGetValue(skinName, out skin))
            {
                skin = new Skin(skinName);
                _skins[skinName] = skin;
            }
            return skin;
        }

        public Animation FindAnimation(string animationName)
        {
            Animation animation;
            if (!_animations.TryGetValue(animationName, out animation))
            {
                float duration;
                if (!_durations.TryGetValue(animationName, out duration))
                {
                    duration = _defaultDuration;
                }
                animation = new Animation(animationName, duration);
                _animations[animationName] = animation;
            }
            return animation;
        }
    }

    public class Skeleton
    {
        readonly SkeletonData _data;
        readonly ExposedList<Bone> _bones = new ExposedList<Bone>();
        readonly List<Slot> _slots = new List<Slot>();
        internal Skin skin;

        public Skeleton(SkeletonData data)
        {
            _data = data;
            foreach (BoneData bone in data.bones)
            {
                _bones.Add(new Bone(bone));
            }
            foreach (string slot in data.slots)
            {
                _slots.Add(new Slot(slot));
            }
        }

        public SkeletonData Data
        {
            get { return _data; }
        }

        public ExposedList<Bone> Bones
        {
            get { return _bones; }
        }

        /// <summary>Horizontal scale (-1 mirrors the skeleton); held only.</summary>
        public float ScaleX { get; set; } = 1f;

        // The tint colour; held only.
        public float R { get; set; } = 1f;

        public float G { get; set; } = 1f;

        public float B { get; set; } = 1f;

        public float A { get; set; } = 1f;

        public void SetSkin(string skinName)
        {
            SetSkin(_data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            skin = newSkin;
        }

        /// <summary>Nothing to reset: the stand-in shows no attachments.</summary>
        public void SetSlotsToSetupPose()
        {
        }

        /// <summary>Nothing to reset: the bones never leave the setup pose.</summary>
        public void SetBonesToSetupPose()
        {
        }

        /// <summary>The slot of that name, or null.</summary>
        public Slot FindSlot(string slotName)
        {
            int index = FindSlotIndex(slotName);
            return index >= 0 ? _slots[index] : null;
        }

        /// <summary>The slot's index, or -1.</summary>
        public int FindSlotIndex(string slotName)
        {
            return _slots.FindIndex(s => s.name == slotName);
        }
    }
}
