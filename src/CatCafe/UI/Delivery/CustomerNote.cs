using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Delivery
{
    /// <summary>
    /// Thank-you note a paying customer leaves with its hearts, shown over the heart collectible
    /// (noteBehaviour). Collecting it pops the note away and releases the hearts as an
    /// auto-collected collectible, which credits them and flies them to the counter.
    /// </summary>
    public class CustomerNote : UIBehaviour
    {
        public class Factory : Factory<CustomerNote>
        {
            public CustomerNote Create(CollectibleInstance collectibleInstance)
            {
                CustomerNote note = base.Create();
                note._collectibleInstance = collectibleInstance;
                note.noteBehaviour = collectibleInstance.Behaviour as CollectibleBehaviour;
                return note;
            }
        }

        public CollectibleBehaviour noteBehaviour;

        private CollectibleInstance _collectibleInstance;
        private CollectibleManager _collectibleManager;
        private Text _customerNameText;
        private Text _amountText;
        private GameObject _bonusRibbon;

        [Inject]
        private void Initialise(CollectibleManager collectibleManager)
        {
            _collectibleManager = collectibleManager;
            _customerNameText = transform.SearchForNamedChild<Text>("CustomerName");
            _amountText = transform.SearchForNamedChild<Text>("Amount");
            _bonusRibbon = transform.SearchForNamedChild("BonusRibbon").gameObject;
        }

        public void SetupNote(bool instant)
        {
            _customerNameText.text = _collectibleInstance.CustomerName;
            _amountText.text = _collectibleInstance.CurrencyAmount.ToString("n0");
            _bonusRibbon.SetActive(_collectibleInstance.ShouldDisplayBonusRibbon);

            if (!instant)
            {
                transform.localScale = Vector3.zero;
                transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            }
        }

        public void DoCollectionAnimation(CollectibleInstance collectibleInstance)
        {
            transform.DOKill();
            DOTween.Sequence()
                .Append(transform.DOScale(1.2f, 0.15f).SetEase(Ease.OutQuad))
                .Append(transform.DOScale(0f, 0.25f).SetEase(Ease.InBack))
                .AppendCallback(() =>
                {
                    ReleaseHearts(collectibleInstance, transform.position);
                    Kill();
                });
        }

        /// <summary>
        /// For a note pushed out by newer ones: its collectible leaves the world and the hearts
        /// are released at once.
        /// </summary>
        public void CreateCollectibleWithoutAnimationPlaying()
        {
            ReleaseHearts(_collectibleInstance, noteBehaviour.transform.position);
            noteBehaviour.Kill();
        }

        public void Kill()
        {
            _collectibleManager.CustomerNotes.Remove(this);
            transform.DOKill();
            Destroy(gameObject);
        }

        /// <summary>
        /// Without customer components the collectible is not a note again; with the cat's ID it
        /// also counts towards that cat's hearts.
        /// </summary>
        private void ReleaseHearts(CollectibleInstance collectibleInstance, Vector2 position)
        {
            _collectibleManager.CreateCollectible(Currency.Hearts, collectibleInstance.CurrencyAmount, position, true, null,
                collectibleInstance.CatID, collectibleInstance.CustomerName, collectibleInstance._timeTaken);
        }
    }
}
