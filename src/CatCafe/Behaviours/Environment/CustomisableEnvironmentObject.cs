using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.Behaviours.Environment
{
    /// <summary>
    /// CustomisableEnvironmentObject.
    /// </summary>
    public class CustomisableEnvironmentObject : MonoBehaviour
    {
        /// <summary>
        /// EnvironmentCustomisationManager.
        /// </summary>
        [Inject]
        EnvironmentCustomisationManager _environmentCustomisationManager;
        /// <summary>
        /// ResourceManager.
        /// </summary>
        [Inject]
        ResourceManager _resourceManager;

        /// <summary>
        /// The type of furniture this object uses
        /// </summary>
        public FurnitureType FurnitureType;

        /// <summary>
        /// Cached reference to the attached spriteRenderer
        /// </summary>
        SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Awake.
        /// </summary>
        void Awake()
        {
            // Cache the SpriteRenderer
            _spriteRenderer = GetComponent<SpriteRenderer>();
            
            // Register this Environment object with the EnvironmentCustomisationManager
            _environmentCustomisationManager.RegisterEnvironmentObject(this, FurnitureType);
        }

        /// <summary>
        /// Sets sprite to the one matching the ID.
        /// </summary>
        /// <param name="customisationID"></param>
        public void SetCustomisationSprite(string customisationID)
        {
            // The renderer must already be cached by Awake; the resource manager assigns the
            // sprite for this ID.
            _resourceManager.GetFurnitureSpriteIntoRenderer(customisationID, _spriteRenderer);
        }

        /// <summary>
        /// Unsets the Customisation sprite.
        /// Removes the reference to the sprite, if the object is destroyed for whatever reason this will ensure the Spine object remains
        /// </summary>
        public void UnsetCustomisationSprite()
        {
            // The null check covers destruction before Awake cached the renderer. Clearing the
            // sprite drops this object's reference on destroy so the Spine object remains.
            if (_spriteRenderer != null)
                _spriteRenderer.sprite = null;
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        public void OnDestroy()
        {
            // Clears the sprite on destroy as described above.
            UnsetCustomisationSprite();
        }
    }
}
