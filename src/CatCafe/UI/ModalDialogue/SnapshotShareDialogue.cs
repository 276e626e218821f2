/*
 * Share dialogue for a saved snapshot. It loads the saved image from disk, sizes the photo slot
 * for the camera size used and shows a reward badge while a sharing incentive runs. Each share
 * button is forwarded to SnapshotModeManager. References and label colours are set in Awake. The
 * base from SetModalDialogueFields supplies the file path for both the preview and the device
 * save.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    public class SnapshotShareDialogue : ModalDialoguePanel
    {
        #region VariableDeclarations

        private SnapshotShareBase _base;
        private SnapshotModeManager _snapshotManager;

        private Transform _photo;
        private Image _photoImage;
        private LayoutElement _photoLayout;
        private Text _shareToText;
        private List<Text> _buttonLabels = new List<Text>();

        private Transform _incentiveBadge;
        private Text _incentiveAmountText;
        #endregion

        [Inject]
        private void Initialize(SnapshotModeManager snapshotManager)
        {
            Debug.Log("Snapshot share dialogue initialize");
            _snapshotManager = snapshotManager;
        }

        private void Awake()
        {
            Debug.Log("Snapshot share dialogue awake");
            AnimationSpeed = 7f;
            GetReferences();
            SetColours();
        }

        protected override void GetReferences()
        {
            _photo = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(transform, "Container/Photo");
            _photoImage = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_photo, "PhotoImage");
            _photoLayout = _photo.GetComponent<LayoutElement>();
            _shareToText = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(transform, "Container/ShareTo");

            Transform buttonGroup = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(transform, "Container/ButtonGroup");
            // Only the Twitter and Facebook labels are collected for recolouring, and the
            // incentive badge is found under the Twitter button.
            _buttonLabels.Add(Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(buttonGroup.transform, "TwitterButton/ButtonText"));
            _buttonLabels.Add(Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(buttonGroup.transform, "FacebookButton/ButtonText"));

            _incentiveBadge = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(buttonGroup.transform, "TwitterButton/IncentiveBadge");
            _incentiveAmountText = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_incentiveBadge, "AmountText");
        }

        private void SetColours()
        {
            // Each collected label and the "share to" text get the same brown from the colour
            // reference.
            Color brown = ColourReference.GetColour(ColourEnum.BrownColourText);
            _shareToText.color = brown;
            for (int i = 0; i < _buttonLabels.Count; i++)
            {
                _buttonLabels[i].color = brown;
            }
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            try
            {
                _base = modalDialogue as SnapshotShareBase;
            }
            catch
            {
                throw new UnityException("Tried to create a SnapshotShareDialogue without a SnapshotShareBase.");
            }
            
            Debug.Log(_base.SnapshotSaveLocation);
            // Reads the whole saved file synchronously. A missing file makes ReadAllBytes throw.
            byte[] textureBytes = File.ReadAllBytes(_base.SnapshotSaveLocation);
            // The 800 by 418 size is only a starting size. LoadImage resizes the texture to the
            // decoded image, and both the Large branch and Sprite.Create read that size.
            Texture2D texture = new Texture2D(800, 418, TextureFormat.RGB24, false);
            texture.LoadImage(textureBytes);

            // These pixel dimensions are used only by the Medium branch.
            Vector2 dimensions = _snapshotManager.GetPixelDimensionsForCameraSize(_base.CameraSize);
            // The camera size corresponds to the preview camera size in the share dialogue. Since the large camera size would
            // be too large an image to fit in the share dialogue, we simply scale it down:
            if (_base.CameraSize == SnapshotCameraSize.Medium)
            {
                _photoLayout.preferredWidth = (int)dimensions.x;
                _photoLayout.preferredHeight = (int)dimensions.y;
            }
            else if (_base.CameraSize == SnapshotCameraSize.Large)
            {
                float width = texture.width;
                float height = texture.height;
                float multiplier = 0f;
                // Scales the longer side to 400 and keeps the aspect ratio. Example: 1600 by 836
                // gives a multiplier of 400/1600 = 0.25, so the slot becomes 400 by 209. A square
                // 1000 image takes the height branch and becomes 400 by 400.
                if (width > height)
                {
                    multiplier = 400f / texture.width;
                }
                else
                {
                    multiplier = 400f / texture.height;
                }

                width *= multiplier;
                height *= multiplier;

                _photoLayout.preferredWidth = width;
                _photoLayout.preferredHeight = height;
            }
            else if(_base.CameraSize == SnapshotCameraSize.Small)
            {
                // Small snapshots always get a fixed 290 by 209 slot, whatever the image size. Any
                // other camera size leaves the layout values as they were.
                _photoLayout.preferredWidth = 290;
                _photoLayout.preferredHeight = 209;
            }

            // The sprite spans the full loaded texture, with a centred pivot and 100 pixels per
            // unit.
            Sprite photoTexture = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            _photoImage.sprite = photoTexture;

            // If sharing incentive current campaign is active, display relevant reward/shared amounts:
            if (_snapshotManager.IsSharingIncentiveActive())
            {
                _incentiveBadge.gameObject.SetActive(true);
                // The badge shows the manager's reward amount as plain text.
                _incentiveAmountText.text = _snapshotManager.GetIncentivisedShareReward().ToString();
            }
            else
            {
                _incentiveBadge.gameObject.SetActive(false);
            }

        }

		#region Public Button Handling
        
		public void HandleFacebookButtonPressed()
		{
            _snapshotManager.FacebookShareHandler();
		}

		public void HandleTwitterButtonPressed()
		{
            _snapshotManager.TwitterShareHandler();
        }

		/// <summary>
		/// The device save passes the stored path, so SetModalDialogueFields must run first. The
		/// other share buttons pass nothing.
		/// </summary>
		public void HandleDeviceButtonPressed()
		{
            Debug.Log(_base.SnapshotSaveLocation);
            _snapshotManager.DeviceSaveHandler(_base.SnapshotSaveLocation);
		}

        public void HandleMoreButtonPressed()
        {
            _snapshotManager.MoreHandler();
        }

        #endregion
    }
}
