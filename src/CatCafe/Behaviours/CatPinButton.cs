/*
 * A tappable pin icon for one cat. Each tap toggles that cat's IsPinned flag, but a new pin is
 * allowed only while the cat manager reports fewer than two pinned cats. The sprite's alpha shows
 * the state: 1 when pinned and 0.5 when not. The icon starts invisible, and FadeIn and FadeOut
 * tween it to the current state's alpha or to zero. SetCatInstance must be called before the first
 * tap, because OnTapStart writes to that cat.
 */
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.Behaviours
{
    using Runaway.Extensions;

    public class CatPinButton : InteractableBehaviour
    {
        private CatInstance _catInstance;

        public SpriteRenderer SpriteRenderer;
        bool _pinned;

        [Inject]
        private CatManager _catManager;

        void Awake()
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
        }

        protected override void Start()
        {
            base.Start();

            // A zero-duration fade sets alpha to 0 at once, so the icon is hidden until FadeIn
            // runs.
            SpriteRenderer.DOFade(0f, 0f);
        }

        public void SetCatInstance(CatInstance catInstance)
        {
            _catInstance = catInstance;
        }

        public override void OnTapStart(PointerEventData data)
        {
            Color color = SpriteRenderer.color;
            // A refused pin at the limit keeps this 0.5 value and leaves _pinned false, so the cat
            // is written back as unpinned.
            float value = 0.5f;

            if (_pinned)
            {
                _pinned = false;
            }
            else if (_catManager.GetNumberOfPinnedCats() < 2)
            {
                value = 1f;
                _pinned = true;
            }

            _catInstance.IsPinned = _pinned;

            color.a = value;
            SpriteRenderer.color = color;
        }

        public void FadeIn()
        {
            float value = _pinned ? 1f : 0.5f;
            SpriteRenderer.DOFade(value, 0.5f);
        }

        public void FadeOut()
        {
            SpriteRenderer.DOFade(0f, 0.5f);
        }
    }
}
