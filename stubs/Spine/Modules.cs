// Stand-in for spine-unity's modules (Spine.Unity.Modules, ...AttachmentTools): the render separator and its part renderers, and the skin/attachment utilities, holding values only (no mesh, no atlas packing).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity.Modules
{
    /// <summary>One of the renderers a separated skeleton is drawn with.</summary>
    public class SkeletonPartsRenderer : MonoBehaviour
    {
        public MeshRenderer MeshRenderer
        {
            get { return GetComponent<MeshRenderer>(); }
        }
    }

    /// <summary>Splits a skeleton's drawing at its separator slots into several renderers with their own sorting orders.</summary>
    public class SkeletonRenderSeparator : MonoBehaviour
    {
        public List<SkeletonPartsRenderer> partsRenderers = new List<SkeletonPartsRenderer>();

        /// <summary>Adds a separator with one part renderer per separated section (separator slots + 1) plus the extra ones, as children of the skeleton.</summary>
        public static SkeletonRenderSeparator AddToSkeletonRenderer(SkeletonRenderer skeletonRenderer, int sortingLayerID, int extraPartsRenderers, int sortingOrderIncrement, int baseSortingOrder, bool addMinimumPartsRenderers)
        {
            SkeletonRenderSeparator separator = skeletonRenderer.gameObject.AddComponent<SkeletonRenderSeparator>();
            int count = extraPartsRenderers + (addMinimumPartsRenderers ? skeletonRenderer.separatorSlots.Count + 1 : 0);
            for (int i = 0; i < count; i++)
            {
                GameObject part = new GameObject(i.ToString() + " Parts Renderer");
                part.transform.SetParent(skeletonRenderer.transform, false);
                MeshRenderer meshRenderer = part.AddComponent<MeshRenderer>();
                meshRenderer.sortingOrder = baseSortingOrder + i * sortingOrderIncrement;
                separator.partsRenderers.Add(part.AddComponent<SkeletonPartsRenderer>());
            }
            return separator;
        }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AtlasUtilities
    {
        /// <summary>Nothing is cached: no textures are packed.</summary>
        public static void ClearCache()
        {
        }

        /// <summary>A copy of the attachment showing the given sprite.</summary>
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial, bool premultiplyAlpha = true, bool cloneMeshAsLinked = true)
        {
            Attachment clone = o.Copy();
            clone.sprite = sprite;
            clone.material = sourceMaterial;
            return clone;
        }

        /// <summary>A skin with the same attachments on one new material and atlas texture (blank: nothing is packed).</summary>
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial, out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2, TextureFormat textureFormat = TextureFormat.RGBA32)
        {
            outputMaterial = new Material(newName);
            outputTexture = new Texture2D(maxAtlasSize, maxAtlasSize, textureFormat, false);
            outputTexture.name = newName;
            Skin skin = new Skin(newName);
            foreach (KeyValuePair<KeyValuePair<int, string>, Attachment> entry in o.attachments)
            {
                Attachment copy = entry.Value.Copy();
                copy.material = outputMaterial;
                skin.attachments[entry.Key] = copy;
            }
            return skin;
        }
    }

    public static class SkinUtilities
    {
        /// <summary>A new skin with the skeleton's current skin's attachments (and the default skin's, if asked), each copied if <paramref name="unshareAttachments"/>.</summary>
        public static Skin GetClonedSkin(this Skeleton skeleton, string newSkinName, bool includeDefaultSkin, bool unshareAttachments, bool useOriginalNonrenderables)
        {
            Skin clone = new Skin(newSkinName);
            if (includeDefaultSkin)
            {
                CopyInto(clone, skeleton.Data.FindSkin("default"), unshareAttachments);
            }
            if (skeleton.skin != null)
            {
                CopyInto(clone, skeleton.skin, unshareAttachments);
            }
            return clone;
        }

        static void CopyInto(Skin destination, Skin source, bool copy)
        {
            foreach (KeyValuePair<KeyValuePair<int, string>, Attachment> entry in source.attachments)
            {
                destination.attachments[entry.Key] = copy ? entry.Value.Copy() : entry.Value;
            }
        }

        /// <summary>Adds the source skin's attachments to the destination (the same attachment objects).</summary>
        public static void Append(this Skin destination, Skin source)
        {
            CopyInto(destination, source, false);
        }

        public static void Clear(this Skin skin)
        {
            skin.attachments.Clear();
        }
    }
}
