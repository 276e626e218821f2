/*
 * A furniture inventory menu button whose Controller is the furniture scroll view. While
 * highlighted, it shows a back icon in place of the furniture icon. Highlight changes swap the
 * sprite at once with no animation, then resize and shift the image to match. Tapping only reports
 * the click to the menu manager.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;
using CatCafe.UI.UIButton;

namespace CatCafe.UI.UIButton
{
    public class FurnitureInventoryButton : MenuButtonBase
    {
        private MenuManager _menuManager;
        private UnityEngine.UI.Image _furnitureImage;
        private ResourceManager _resourceManager;
        private FurnitureScrollViewController _furnitureScrollViewController;

        private IconSpriteType _currentIcon;

        /// <summary>
        /// Unlike the shop and cat buttons, this one registers with the menu manager in Awake, so
        /// injection must have run before Awake.
        /// </summary>
        [Inject]
        private void Initialise(MenuManager menuManager, ResourceManager resourceManager, FurnitureScrollViewController furnitureScrollViewController){
            _menuManager = menuManager;
            _resourceManager = resourceManager;
            _furnitureScrollViewController = furnitureScrollViewController;
            Controller = _furnitureScrollViewController;
        }

        private void Awake()
        {
            _furnitureImage = transform.SearchForNamedChild<UnityEngine.UI.Image>("FurnitureIcon");
            _menuManager.AddButtonToManagedMenuButtons(this);
            _currentIcon = IconSpriteType.FurnitureInventory;
        }
        
        public void OpenFurnitureInventory(){
            _menuManager.MenuButtonClicked(this);
        }

        /// <summary>
        /// Sets the sprite on every call, even when the state has not changed.
        /// </summary>
        public override void SetButtonHighlightStatus(bool highlighted)
        {
            if (highlighted){
                _currentIcon = IconSpriteType.BackIcon;
            }
            else{
                _currentIcon = IconSpriteType.FurnitureInventory;
            }

            _furnitureImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
            ResizeFurnitureImage();
        }

        /// <summary>
        /// Furniture icon is 60 square at y -10; back icon is 100 square at y -7. Any other icon
        /// leaves size and position alone, though SetButtonHighlightStatus only produces these two.
        /// </summary>
        private void ResizeFurnitureImage()
        {
            if (_currentIcon == IconSpriteType.FurnitureInventory)
            {
                _furnitureImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
                _furnitureImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                _furnitureImage.transform.localPosition = new Vector2(0f, -10f);
            }
            else if (_currentIcon == IconSpriteType.BackIcon)
            {
                _furnitureImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                _furnitureImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
                _furnitureImage.transform.localPosition = new Vector2(0f, -7f);
            }
        }
    }
}
