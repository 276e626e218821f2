/*
 * A treat box that, when tapped, tells the shared MinigameGiveCatTreat manager that a drag has
 * begun with this box's trait, and sinks and greys itself. It rises and turns white again whenever
 * the manager raises OnTreatDropped, whether or not the drop succeeded.
 */
using UnityEngine.UI;
using UnityEngine;
using CatCafe.Behaviours;
using CatCafe.Enums;
using UnityEngine.EventSystems;
using DG.Tweening;
using Runaway.Extensions;

namespace CatCafe.UI.Minigame
{
    public class TreatMGTreatBox : InteractableBehaviour
    {
        public CatTrait BoxTrait;
        public MinigameGiveCatTreat Manager;

        private RectTransform _rectTransform;
        private Image _treatImage;

        protected override void Start()
		{
            base.Start();
            _rectTransform = GetComponent<RectTransform>();
            _treatImage = GetComponent<Image>();
            // Subscribed only after the RectTransform and Image are cached, because the handler's
            // ShiftUp tweens both of them.
            Manager.OnTreatDropped += HandleTreatDropped;
        }

        public override void OnTapStart(PointerEventData data)
        {
            Manager.DraggingTreat = true;
            Manager.CurrentDraggingTrait = BoxTrait;
            ShiftDown();
        }

        public void ShiftDown()
        {
            _rectTransform.DOAnchorPosY(-156f, 0.3f);
            _treatImage.DOColor(new Color(0.35f, 0.35f, 0.35f), 0.3f);
        }

        public void ShiftUp()
        {
            _rectTransform.DOAnchorPosY(-121.775f, 0.3f);
            _treatImage.DOColor(Color.white, 0.3f);
        }

        public void HandleTreatDropped(bool success)
        {
            ShiftUp();
        }
    }
}
