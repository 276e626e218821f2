/*
 * Builds a customer's look at runtime by mixing Spine attachments. The constructor wires the
 * ResourceManager to a scene CoroutineRunner and starts registering the bundle manifest. Apply
 * runs UpdateCustomer on the animator. UpdateCustomer hides the skeleton, turns each entry in
 * Components into slot/attachment mixes and requests their sprites. It waits for the load
 * callbacks, clones template attachments onto the sprites into a custom skin, optionally repacks
 * it, and shows the skeleton again. Components must be set before Apply, and Reset restores the
 * template skin.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.Managers;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using Runaway.Extensions.Managers;
using System.Linq;
using CatCafe.Animators;

namespace CatCafe.CustomerViewer {
    
    public class ViewerMixAndMatch {

        const bool _debug = false;

        private CustomerAnimator _customerAnimator;
		private CustomerPartData _customerPartData;
		private ResourceManager _resourceManager = null;
		private AssetBundleManager _assetBundleManager = null;
		private CoroutineRunner _coroutineRunner = null;


		[HideInInspector]
		public List<CustomerComponentInstance> Components = null;

		private Texture2D _runtimeAtlas = null;
		private Material _runtimeMaterial = null;
		Spine.Skin _customSkin = null;

		private Material _sourceMaterial = null;
		
		/// <summary>
		/// Set during UpdateCustomer when any component is a shirt tagged DRESSSHIRT; it decides
		/// which neck slot is skipped.
		/// </summary>
		private bool _collaredShirt;

		/// <summary>
		/// Skin whose attachments are the templates for cloning and which Reset puts back on the
		/// skeleton.
		/// </summary>
		[SpineSkin]
		string _templateAttachmentSkin = "1";
		
		/// <summary>
		/// When true, the custom skin is packed into one runtime texture and material instead of
		/// being used directly.
		/// </summary>
		private bool _repack = true;

		/// <summary>
		/// Bundle IDs of pending part loads; each request adds one and its callback removes the
		/// loaded ID, one entry per removal.
		/// </summary>
		List<string> _loadingAssets = new List<string>();

		/// <summary>
		/// Needs a GameObject named CoroutineRunner in the scene; the manifest registration is
		/// started here but not awaited.
		/// </summary>
		public ViewerMixAndMatch(CustomerAnimator customerAnimator, CustomerPartData customerPartData, ResourceManager resourceManager)
		{
			_customerAnimator = customerAnimator;
			_customerPartData = customerPartData;
			_resourceManager = resourceManager;
			_coroutineRunner = GameObject.Find("CoroutineRunner").GetComponent<CoroutineRunner>();
			_assetBundleManager = new AssetBundleManager();

			_resourceManager.Awake(new DataManager(), new IGEventManager(), _assetBundleManager, _coroutineRunner);
			_coroutineRunner.StartCoroutine(_assetBundleManager.RegisterBundleManifestFromStreamingAssets());
		}

		/// <summary>
		/// Clearing keeps the same skin object, which UpdateCustomer reuses because it only creates
		/// one when the field is null.
		/// </summary>
		public void Reset()
		{
			SkeletonAnimation _skeletonAnimation = _customerAnimator.GetComponentInChildren<SkeletonAnimation>();
            _sourceMaterial = _skeletonAnimation.SkeletonDataAsset.atlasAssets[0].materials[0];
			var skeleton = _skeletonAnimation.Skeleton;
            skeleton.SetSkin(_templateAttachmentSkin);
            skeleton.SetSlotsToSetupPose();

			if (_customSkin != null)
			{
				_customSkin.Clear();
			}
		}

		public void Apply()
		{
			_customerAnimator.StartCoroutine(UpdateCustomer());
		}

		public IEnumerator UpdateCustomer () {

			// Hidden first so the customer isn't seen while parts load and the skin is swapped.
			this.SetCustomerRenderersEnabled(false);

			SkeletonAnimation _skeletonAnimation = _customerAnimator.GetComponentInChildren<SkeletonAnimation>();
            _sourceMaterial = _skeletonAnimation.SkeletonDataAsset.atlasAssets[0].materials[0];
			var skeleton = _skeletonAnimation.Skeleton;
			var templateSkin = skeleton.Data.FindSkin(_templateAttachmentSkin);
			_collaredShirt = false;

            // Parts are matched by ID and mix tables by part type; FirstOrDefault takes the first
            // of several matches.
            foreach (var component in this.Components)
            {
                var part = this._customerPartData.CustomerPartsDB.Items
                    .Where(i => i.ID == component.PartID)
                    .FirstOrDefault();

                var partToMixes = this._customerPartData.PartTypeToMixesDB.Items
                    .Where(i => i.PartType == part.Type)
                    .FirstOrDefault();

				if(part.Type == "Shirts" && part.Tags.Contains("DRESSSHIRT")) {
					_collaredShirt = true;
				}

                // A mismatch is only logged; the loop below still indexes AttachmentValues by
                // SlotValues' length.
                if (partToMixes.SlotValues.Length != partToMixes.AttachmentValues.Length)
                {
                    Debug.LogErrorFormat("Data error: Slot Values length must be equivalent to Attachment Values length. PartTypeToMixes ID: {0}", partToMixes.ID);
                }

                for (int i = 0; i < partToMixes.SlotValues.Length; i++)
                {
                    component.Mixes.Add(new CustomerPartMixInstance(partToMixes.SlotValues[i], partToMixes.AttachmentValues[i]));
                }

                // Mix i loads part.Resources[i]; e.g. 3 mixes and 2 resources load mixes 0 and 1
                // and log mix 2, and an empty resource name skips the load.
                for (int i = 0; i < component.Mixes.Count; i++)
                {
					if(i >= part.Resources.Length) {
						Debug.LogErrorFormat("Component Overflow on: {0}", part.Alias);
						continue;
					}
                    if (part.Resources[i] != string.Empty)
                    {
						string bundleId = 
							_resourceManager.GetCustomerPartBundleID(part.Path, part.Resources[i]);
						// Recorded before the request so a callback that fires at once still finds
						// the ID to remove.
						_loadingAssets.Add(bundleId);
						_resourceManager.GetCustomerPartIntoCustomerPartMixInstance(part.Path, part.Resources[i], component.Mixes[i], (string loadedAssetID) => {
								_loadingAssets.Remove(loadedAssetID);
							});
                    }
                }
            }

			// Checks once per frame and gives up after 20000 frames, then continues with whatever
			// sprites have arrived.
			var refreshes = 20000;
			while(_loadingAssets.Any() && refreshes > 0)
			{
				refreshes--;
				yield return null;
			}

			if(_customSkin == null) _customSkin = new Spine.Skin("custom skin");

			foreach (var component in this.Components) {
				foreach(var instance in component.Mixes) {
					if (instance.sprite != null)
					{
						// Neck_A is dropped for collared shirts and Neck_B otherwise, so only one
						// of the two neck slots is filled.
						if(instance.slot == "Neck_A" && _collaredShirt) continue;
						if(instance.slot == "Neck_B" && !_collaredShirt) continue;
						int slotIndex = skeleton.FindSlotIndex(instance.slot);
						// Only slots where the template skin has an attachment under this key are
						// used; the clone draws from the loaded sprite.
						var attachment = templateSkin.GetAttachment(slotIndex, instance.key);
						if(attachment != null) {
							var sprite = instance.sprite;
							attachment = attachment.GetRemappedClone(sprite, _sourceMaterial);
							_customSkin.AddAttachment(slotIndex, instance.key, attachment);
						}
					}
				}
			}


			if (_repack) {
                var repackedSkin = new Spine.Skin("repacked skin");
                repackedSkin.Append(_customSkin);
                // Packs into textures up to 1024 pixels with padding 2 in RGBA32, replacing
                // _runtimeMaterial and _runtimeAtlas.
                repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", _sourceMaterial, out _runtimeMaterial, out _runtimeAtlas, 1024, 2, TextureFormat.RGBA32);
                skeleton.SetSkin(repackedSkin);
			}
			else {
				skeleton.SetSkin(_customSkin);
			}
			// Setup pose and Update(0) apply the new attachments before the renderers are
			// re-enabled.
			skeleton.SetSlotsToSetupPose();
			_skeletonAnimation.Update(0);
			this.SetCustomerRenderersEnabled(true);

			Resources.UnloadUnusedAssets();
        }

		/// <summary>
		/// Toggles every MeshRenderer under the animator's SkeletonAnimation.
		/// </summary>
		public void SetCustomerRenderersEnabled(bool enabled)
		{
			SkeletonAnimation _skeletonAnimation = _customerAnimator.GetComponentInChildren<SkeletonAnimation>();
			MeshRenderer[] meshRenderers = _skeletonAnimation.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer meshRenderer in meshRenderers)
			{
				meshRenderer.enabled = enabled;
			}
		}

    }
}
