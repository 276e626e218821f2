/*
 * Runs one lidded compartment in an open-the-compartments minigame. SetupCompartment stores the
 * reward string and the shared MinigameOpenCompartments container, loads the reward icon, picks a
 * lid slide direction and starts an idle shake loop. A tap opens the compartment only while the
 * container's CanOpenCompartment counter is above zero. Opening spends one from that counter, then
 * a timed DOTween sequence lifts the lid, slides it aside, grants the reward, reports UIIndex
 * through the container's OnCompartmentOpened, and finally hides the lid. The shake loop ends once
 * the opened flag is set.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Effects;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.UI.Minigame
{
    public class MGCompartment : InteractableBehaviour
    {
        private CollectibleManager _collectibleManager;
        private ItemManager _itemManager;
        private ResourceManager _resourceManager;
        private AudioManager _audioManager;

        private MinigameOpenCompartments _minigameOpenCompartmentsContainer;
        private int _rewardAmount;
        private Image _winningsIcon;
        private Image _lid;
        private bool _opened;
        private int _index;
        private int _rewardIndex;

        public int UIIndex;
        public bool Special;
        private string _winningsString;
        private string _fullRewardString;

        Vector3 _lidRaisePosition;
        Vector3 _lidEndPosition;

        public ItemInfoInstance RewardInstance;

        private FloatyTextBehaviour.Factory _floatyTextFactory;
        private FloatyTextBehaviour _hurryConfirmFloatyText;

        /// <summary>
        /// Zenject calls this on injection. It also finds the Lid and WinningsIcon child images by
        /// name, so both must exist before SetupCompartment loads the icon or OpenCompartment moves
        /// the lid.
        /// </summary>
        [Inject]
        public void Initialise(CollectibleManager collectibleManager,
            ItemManager itemManager,
            ResourceManager resourceManager,
            FloatyTextBehaviour.Factory floatyTextFactory,
            AudioManager audioManager)
        {
            _collectibleManager = collectibleManager;
            _itemManager = itemManager;
            _resourceManager = resourceManager;
            _floatyTextFactory = floatyTextFactory;
            _audioManager = audioManager;
            _lid = transform.SearchForNamedChild<Image>("Lid");
            _winningsIcon = transform.SearchForNamedChild<Image>("WinningsIcon");
        }

        /// <summary>
        /// Call this once, after injection, because GetRewardSprite uses the injected item and
        /// resource managers. The index argument picks the lid's slide direction; rewardIndex and
        /// special are only stored.
        /// </summary>
        public void SetupCompartment(string reward, MinigameOpenCompartments container, int rewardIndex, int index, int uiIndex, bool special = false)
        {
            _fullRewardString = reward;
            _minigameOpenCompartmentsContainer = container;
            _index = index;
            UIIndex = uiIndex;
            Special = special;
            _rewardIndex = rewardIndex;

            GetRewardSprite();

            // The first lid move is relative: one unit straight up.
            _lidRaisePosition = new Vector3(0f, 1f, 0f);

            // Indices 1 and 3 slide the lid 2 units right, while 0, 2 and any other value slide it
            // 2 units left. Every case also lifts it another half unit, so after both moves the
            // lid sits 1.5 units above its start and 2 units to one side.
            switch (index)
            {
                case 0:
                    _lidEndPosition = new Vector3(-2f, 0.5f, 0f);
                    break;
                case 1:
                    _lidEndPosition = new Vector3(2f, 0.5f, 0f);
                    break;
                case 2:
                    _lidEndPosition = new Vector3(-2f, 0.5f, 0f);
                    break;
                case 3:
                    _lidEndPosition = new Vector3(2f, 0.5f, 0f);
                    break;
                default:
                    _lidEndPosition = new Vector3(-2f, 0.5f, 0f);
                    break;
            }
            StartCoroutine(Shake());
        }

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so each wait is 3, 4 or 5 seconds. The
        /// flag is checked again after the wait, so a compartment opened during the wait does not
        /// shake.
        /// </summary>
        IEnumerator Shake()
        {
            while (!_opened)
            {
                yield return new WaitForSeconds(Random.Range(3, 6));

                if (!_opened)
                {
                    transform.DOShakePosition(.5f, 6f);
                }
            }

        }

        /// <summary>
        /// Only the first entry of the list built from the reward string becomes RewardInstance.
        /// When that entry is null, RewardInstance keeps its old value and the icon is left unset.
        /// </summary>
        private void GetRewardSprite()
        {
            var rewardList = _itemManager.CreateGiftItemInstanceList(_fullRewardString);

            if (rewardList[0] != null)
            {
                RewardInstance = rewardList[0];

                _resourceManager.GetSpriteForGiftItemInstanceIntoImage(RewardInstance, _winningsIcon);
            }
        }

        public override void OnTapStart(PointerEventData data)
        {
            if (_opened == false && _minigameOpenCompartmentsContainer.CanOpenCompartment > 0)
            {
                OpenCompartment();
            }
        }

        /// <summary>
        /// The shared counter is spent at tap time, but _opened only turns true when the sequence
        /// starts playing. The timeline runs like this: at 0 s the lid rises over 0.5 s; at 1 s it
        /// slides aside over 1 s while the reward is granted and the container is notified; at 2 s
        /// the lid is hidden.
        /// </summary>
        void OpenCompartment()
        {
            _audioManager.PlaySFX(AudioEvent.MinigameSuccess);
            _minigameOpenCompartmentsContainer.CanOpenCompartment--;

            var sequence = DOTween.Sequence();

            sequence.OnStart(() =>
            {
                _opened = true;
                // DOBlendableMoveBy moves relative to the current position, so the raise and the
                // later slide add together.
                _lid.transform.DOBlendableMoveBy(_lidRaisePosition, 0.5f).SetEase(Ease.OutBack);
            });

            sequence.AppendInterval(1f);

            sequence.AppendCallback(() =>
            {
                _lid.transform.DOBlendableMoveBy(_lidEndPosition, 1f).SetEase(Ease.OutBack);
                CheckRewardToGivePlayer(_fullRewardString);
                _minigameOpenCompartmentsContainer.OnCompartmentOpened.Invoke(UIIndex);
            });

            sequence.AppendInterval(1f);

            sequence.AppendCallback(() =>
            {
                _lid.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Currency types spawn a currency collectible at the icon's position. Furniture and cat
        /// upgrade items spawn a collectible with their own sprite and are also added through
        /// GiveItem. Every other type grants nothing here. The icon is hidden in every case.
        /// </summary>
        void CheckRewardToGivePlayer(string content)
        {
            switch (RewardInstance.ItemType)
            {
                case ItemType.GenericCurrency:
                case ItemType.HC:
                case ItemType.SC:
                case ItemType.FC:
                    Debug.Log(RewardInstance.Quantity);
                    _collectibleManager.CreateCollectible(RewardInstance.Currency, RewardInstance.Quantity, _winningsIcon.transform.position, true);
                    break;
                case ItemType.Furniture:
                    Sprite furnitureSprite = _resourceManager.GetSpriteFromFurnitureID(RewardInstance.ItemID);
                    _collectibleManager.CreateCustomCollectible(furnitureSprite, _winningsIcon.transform.position, RewardInstance.Quantity);
                    _itemManager.GiveItem(RewardInstance, true);
                    break;
                case ItemType.CatUpgradeItem:
                    // The sprite arrives through a callback, so this collectible may appear after
                    // GiveItem below has already run.
                    _resourceManager.GetSpriteForInfoItemInstanceAsync(RewardInstance, catUpgradeItemSprite =>
                    {
                        _collectibleManager.CreateRewardCollectible(RewardInstance.ItemID, catUpgradeItemSprite, _winningsIcon.transform.position, RewardInstance.Quantity, true);
                    });
                    _itemManager.GiveItem(RewardInstance, true);
                    break;
                case ItemType.CatFood:
                case ItemType.Barista:
                case ItemType.Background:
                case ItemType.CatGroup:
                case ItemType.Control:
                case ItemType.Cosmetic:
                case ItemType.CustomerSolo:
                case ItemType.CustomerGroup:
                case ItemType.Decoration:
                case ItemType.Dust:
                case ItemType.Music:
                case ItemType.MusicBox:
                case ItemType.MusicTrack:
                case ItemType.SoundEffect:
                case ItemType.StaffUpgradeItem:
                case ItemType.Generic:
                default:
                    break;
            }
            _winningsIcon.gameObject.SetActive(false);
        }
    }
}
