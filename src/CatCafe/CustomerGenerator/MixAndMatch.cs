/*
 * Builds a customer's Spine skin from a list of part components. For each part it loads sprites
 * asynchronously into slot and attachment pairs, then clones the template skin's attachments
 * remapped onto those sprites. The clones can be repacked into one runtime atlas and material
 * before the skin is applied. After that, sprite and component references are dropped and the
 * owning CustomerBehaviour is marked as set up. Components must be assigned before Apply runs;
 * Reset returns the skeleton to the template skin and CleanUp clears both built skins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using Spine;
using Spine.Unity;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Instances;
using CatCafe.Managers;
using Zenject;

namespace CatCafe.CustomerGenerator
{
	public class MixAndMatch
	{
		private CustomerAnimator _customerAnimator;
		PartLookupManager _partLookupManager;
		ResourceManager _resourceManager;

		[HideInInspector] public List<CustomerComponentInstance> Components;

		private Material _sourceMaterial; // Source material to copy from when creating the repacked texture atlas.

		// Runtime variables
		private Texture2D _runtimeAtlas;
		private Material _runtimeMaterial;
		private Skin _customSkin;
		private Skin _repackedSkin;

		/// <summary>
		/// Set to true when a dress-shirt part is seen and not reset inside Apply, so it selects
		/// the neck attachment for the whole skin.
		/// </summary>
		private bool _collaredShirt;

		private bool _repack = true;
		private const bool _debug = false;

		/// <summary>
		/// Bundle IDs still loading; each load callback removes its own ID, and Apply waits until
		/// the list empties.
		/// </summary>
		private List<string> _loadingAssets = new List<string>();

		/// <summary>
		/// Name of the skeleton skin whose attachments are cloned and restyled.
		/// </summary>
		[SpineSkin("", "", true, false)]
		private string _templateAttachmentSkin = "1";

		public MixAndMatch(PartLookupManager partLookupManager, CustomerAnimator customerAnimator, ResourceManager resourceManager)
		{
			_partLookupManager = partLookupManager;
			_customerAnimator = customerAnimator;
			_resourceManager = resourceManager;
		}

		public void Reset()
		{
			var ams = _customerAnimator.GetComponentInChildren<SkeletonAnimation>();
			_sourceMaterial = ams.SkeletonDataAsset.atlasAssets[0].materials[0];
			var skeleton = ams.Skeleton;
			skeleton.SetSkin(_templateAttachmentSkin);
			skeleton.SetSlotsToSetupPose();

			if (_customSkin != null)
			{
				SkinUtilities.Clear(_customSkin);
			}

			if (_repackedSkin != null)
			{
				SkinUtilities.Clear(_repackedSkin);
			}
		}

		public IEnumerator Apply(bool instant)
		{
			var ams = _customerAnimator.GetComponentInChildren<SkeletonAnimation>();
			_sourceMaterial = ams.SkeletonDataAsset.atlasAssets[0].materials[0];
			var skeleton = ams.Skeleton;
			var templateSkin = skeleton.Data.FindSkin(_templateAttachmentSkin);

			foreach (var component in Components)
			{
				var partData = _partLookupManager.GetPartDataForID(component.PartID);
				var mixData = _partLookupManager.GetResourcesForPartType(partData.Type);
				component.Mixes = new List<CustomerPartMixInstance>();
				// Only treat collar shirt instances when being put on as a shirt.
				if (partData.Type == "Shirts" && partData.Tags.Contains("DRESSSHIRT"))
				{
					_collaredShirt = true;
				}

				// A length mismatch is only logged, and pairs are built by index over SlotValues.
				if (mixData.SlotValues.Length != mixData.AttachmentValues.Length)
				{
					Debug.LogErrorFormat("Data error: Slot Values length must be equivalent to Attachment Values length. PartTypeToMixes ID: {0}", mixData.ID);
				}

				for (var i = 0; i < mixData.SlotValues.Length; i++)
				{
					component.Mixes.Add(new CustomerPartMixInstance(mixData.SlotValues[i],
						mixData.AttachmentValues[i]));
				}

				// Check data validity
				for (var i = 0; i < component.Mixes.Count; i++)
				{
					// When there are more mixes than resources, the part alias is logged and the
					// extra mixes get no sprite.
					if (i >= partData.Resources.Length)
					{
						Debug.LogErrorFormat("Component Overflow on: {0}", partData.Alias);
						continue;
					}

					// Empty resource entries request nothing, so that mix has no sprite and is
					// skipped when the skin is built.
					if (partData.Resources[i] != string.Empty)
					{
						_loadingAssets.Add(_resourceManager.GetCustomerPartBundleID(partData.Path, partData.Resources[i]));
						_resourceManager.GetCustomerPartIntoCustomerPartMixInstance(partData.Path,
							partData.Resources[i], component.Mixes[i], loadedAssetID =>
							{
								_loadingAssets.Remove(loadedAssetID);
							});
					}
				}
			}

			// Counts frames, not seconds: after 2000 frames the build continues with whatever
			// sprites have arrived.
			int timeout = 2000;	// Customer generation can freeze if assets aren't returned in the allocated time - need a failsafe
			while (_loadingAssets.Any() && timeout > 0)
			{
				yield return null;
				timeout--;
			}

			if (_customSkin == null)
			{
				_customSkin = new Skin("custom skin");
			}

			foreach (var component in Components)
			{
				foreach (var mix in component.Mixes)
				{
					// Only mixes whose sprite loaded are used; of the neck slots, collared shirts
					// keep Neck_B and all other shirts keep Neck_A.
					if (mix.sprite != null)
					{
						// Skip neck loops that don't match the current shirt
						if (mix.slot == "Neck_A" && _collaredShirt || mix.slot == "Neck_B" && !_collaredShirt)
						{
							continue;
						}

						var slotIndex = skeleton.FindSlotIndex(mix.slot);
						var originalAttachment = templateSkin.GetAttachment(slotIndex, mix.key);

						// Attachments are cloned only where the template skin has one for that
						// slot and key; others are skipped.
						if (originalAttachment != null)
						{
							var attachment = originalAttachment.GetRemappedClone(mix.sprite, _sourceMaterial, true, true);

							if (attachment != null)
							{
								_customSkin.AddAttachment(slotIndex, mix.key, attachment);
							}
						}
					}
				}
				
				// When not instant, each component's attachments take their own frame.
				if (!instant)
				{
					yield return 0;
				}
			}

			// With repacking, sprites are released and Components is set to null, so Components
			// must be reassigned before Apply runs again.
			if (_repack)
			{
				_repackedSkin = new Skin("repacked skin");
				_repackedSkin.Append(_customSkin);
				// Repacking merges all the cloned sprites into one atlas texture and material,
				// which are kept in the runtime fields.
				_repackedSkin = _repackedSkin.GetRepackedSkin("repacked skin",
					  _sourceMaterial, out _runtimeMaterial, out _runtimeAtlas);

				skeleton.SetSkin(_repackedSkin);

				// Release sprite references
				foreach (var component in Components)
				{
					foreach (var mix in component.Mixes)
					{
						mix.SetSprite(null);
					}
				}

				// Release component references
				Components = null;
			}
			else
			{
				skeleton.SetSkin(_customSkin);
			}

			if (_customSkin != null)
			{
				SkinUtilities.Clear(_customSkin);
			}

			AtlasUtilities.ClearCache();
			skeleton.SetSlotsToSetupPose();
			// Applies the new skin immediately with a zero time step.
			ams.Update(0);

			Resources.UnloadUnusedAssets();
			((CustomerBehaviour) _customerAnimator._customerInstance.Behaviour).PartsAreSetUp = true;
			yield return 0;
		}

		public void CleanUp()
		{
			if (_customSkin != null)
			{
				SkinUtilities.Clear(_customSkin);
				_customSkin = null;
			}
			if (_repackedSkin != null)
			{
				SkinUtilities.Clear(_repackedSkin);
				_repackedSkin = null;
			}
		}
	}
}
