/*
 * Lays out the active event's tier rewards as a vertical column of Milestone rows cloned from one
 * template child. Awake hides the template. Each Refresh, the first from Start, destroys the
 * previous clones, builds one clone per tier reward, chooses its displayed reward and icon, styles
 * the end rows, and marks each tier from the event manager's state. Clicks on any row are
 * forwarded through OnChildMilestoneClicked.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Managers;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.InGameEvent
{
    public class IGEventProgressBar : MonoBehaviour
    {
        public float NormalMilestoneHeight;

        public delegate void ChildMilestoneClickedHandler(Milestone milestone);
        public ChildMilestoneClickedHandler OnChildMilestoneClicked;
        public List<Milestone> Milestones;

        private Milestone _milestoneSample;
        private IGEventManager _igEventManager;
        private InputBlockerManager _inputBlockerManager;
        private AudioManager _audioManager;
        private ResourceManager _resourceManager;
        private DataManager _dataManager;
        private WorldManager _worldManager;
        
        Sprite _basketSprite;
        Sprite _itemSprite;

        private Color _barColour;

        [Inject]
        private void Initialize(IGEventManager IGEventManager, InputBlockerManager inputBlockerManager, AudioManager audioManager, ResourceManager resourceManager, DataManager dataManager, WorldManager worldManager)
        {
            _igEventManager = IGEventManager;
            _inputBlockerManager = inputBlockerManager;
            _audioManager = audioManager;
            _resourceManager = resourceManager;
            _dataManager = dataManager;
            _worldManager = worldManager;
            OnChildMilestoneClicked += HandleChildMilestoneClicked;
        }
        
        public void HandleChildMilestoneClicked(Milestone milestone)
	    {

	    }

        void Awake()
        {
            GetReferences();
        }

        void GetReferences()
        {
            Milestones = new List<Milestone>();
            // The template has to be an active child when Awake runs, since it is found before
            // being hidden; every row is cloned from it.
            _milestoneSample = GetComponentInChildren<Milestone>();

            // Height of one row plus the layout spacing; for example, a 120-high row with spacing
            // 10 gives 130.
            NormalMilestoneHeight = _milestoneSample.GetComponent<RectTransform>().sizeDelta.y + GetComponent<VerticalLayoutGroup>().spacing;
            _milestoneSample.gameObject.SetActive(false);

            _basketSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryQueueEmpty);
            _itemSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.FurnitureIcon);
        }

        void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            var igEvent = _igEventManager.ActiveIGEvent;
            _barColour = igEvent.PrimaryColour;

            int rewardIndex = _igEventManager.GetCurrentRewardTier();
            foreach (var m in Milestones)
            {
                // Handlers are removed before each row is destroyed, so old rows stop forwarding
                // clicks.
                m.OnMilestoneClicked -= HandleMilestoneClicked;
                Destroy(m.gameObject);
            }
            Milestones.Clear();

            for (int i = 0; i < igEvent.TierRewards.Count; i++)
            {
				var instance = Instantiate(_milestoneSample, transform, true);

                var reward = igEvent.TierRewards[i];
                instance.Setup(reward, i, _barColour);

                // Setup may run up to three times per row, and the last call sets the reward
                // shown. The tier reward comes first, then the secondary replacement if
                // PlayerAlreadyOwnedT6Reward is true, then the replacement reward once
                // NumCompletions is above 0. A CAT tier meeting both conditions ends on the
                // replacement reward.
                bool hyper, petOwned;
                hyper = petOwned = false;
                string hypeReward = string.Empty;
                string petReward = string.Empty;
                if (reward.Contains("FURN"))
                {
                    hyper = _igEventManager.NumCompletions > 0;
                    hypeReward = _igEventManager.ActiveIGEvent.ReplacementReward;
                } else if (reward.Contains("CAT"))
                {
                    hypeReward = _igEventManager.ActiveIGEvent.ReplacementReward;
                    petReward = _igEventManager.ActiveIGEvent.SecondaryReplacementReward;

                    if (_igEventManager.PlayerAlreadyOwnedT6Reward())
                    {
                        petOwned = true;
                    }
                    hyper = _igEventManager.NumCompletions > 0;
                }

                if (petOwned) {
                    instance.Setup(petReward, i, _barColour);
                }
                
                if (hyper) {
                    instance.Setup(hypeReward, i, _barColour);
                }

                instance.Initialize(_inputBlockerManager, _audioManager);
                
                // The icon is chosen from the final RewardString, after any replacement.
                UpdateMilestoneImage(instance);

                instance.OnMilestoneClicked += HandleMilestoneClicked;
				Milestones.Add(instance);
            }

            // A single tier gets both the first and the last styling.
            for (int i = 0; i < Milestones.Count; i++)
            {
                if (i == 0)
                    Milestones[i].SetAsFirstMilestone();

                if (i == Milestones.Count - 1)
                    Milestones[i].SetAsLastMilestone();

                // Tiers the player can receive are filled, then shown as claimed or claimable.
                // Other tiers show progress only at the current tier index: with current tier 2
                // and progress 0.4, tier 2's bar is 0.4 full and the other such tiers are empty.
                if (_igEventManager.CanPlayerReceiveReward(i))
                {
                    Milestones[i].Fill();

                    if (_igEventManager.HasPlayerUnlockedReward(i))
                    {
                        Milestones[i].MarkClaimed();
                    } else
                    {
                        Milestones[i].MarkClaimable();
                    }
                }
                else
                {
                    if (i == rewardIndex)
                    {
                        Milestones[i].MarkUnclaimable();
                        Milestones[i].SetFillAmount(_igEventManager.GetCurrentTierProgress());
                    }
                    else
                    {
                        Milestones[i].MarkUnclaimable();
                        Milestones[i].SetFillAmount(0);
                    }
                }
            }
        }
        
        void UpdateMilestoneImage(Milestone milestone)
	    {
            // FURN rewards get the furniture icon and BASK rewards the basket icon. Any other
            // reward keeps the front image cloned from the template.
            if (milestone.RewardString.Contains("FURN"))
            {
                milestone.SetRewardImage(_itemSprite);
            } else if (milestone.RewardString.Contains("BASK"))
            {
                milestone.SetRewardImage(_basketSprite);
            }
	    }

        public void HandleMilestoneClicked(Milestone milestone)
        {
            // Initialize subscribes a handler, so the delegate has a target when a row is clicked.
            OnChildMilestoneClicked.Invoke(milestone);
        }
    }
}
