/*
 * Tracks a time-limited membership, reported as an FCMState, and the daily currency rewards that
 * build up during it. The dates and flags are stored in WorldManager and the current time comes
 * from TimeManager. Initialize registers for startup and ticks and subscribes the class's own
 * handlers, so every event has a listener and can be raised without a null check; it must run
 * before GameStarted or Tick. GameStarted seeds three cached values, and Tick compares fresh
 * readings against them to raise reward, day and status events and to end the membership when its
 * time runs out. Renewing, appending, ending and claiming change the stored dates those readings
 * are derived from.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class FCMManager : IGameTickable, IGameStartable
    {
        public event CurrencyRewardStatusUpdatedHandler OnCurrencyRewardStatusUpdated;
        public event FCMDayTickOverHandler OnFCMDayTickOver;
        public event FCMEndedHandler OnFCMEnded;
        public event FCMStatusChangedHandler OnFCMStatusChanged;

        private TimeManager _timeManager;
        private WorldManager _worldManager;
        private StartableManager _startableManager;
        private ItemManager _itemManager;
        private CatManager _catManager;
        private DataManager _dataManager;
        private ShopManager _shopManager;
        private CollectibleManager _collectibleManager;

        /// <summary>
        /// Last unclaimed-day count seen. Tick raises OnCurrencyRewardStatusUpdated only when the
        /// live count rises above it, and claiming resets it to 0.
        /// </summary>
        private long _daysCurrencyRewardLeftUnclaimed;
        /// <summary>
        /// Last value passed to OnFCMDayTickOver. GameStarted seeds it with whole days while Tick
        /// compares the rounded-up count: with 2.5 days left it stores 2, and the first Tick sees 3
        /// and raises the event.
        /// </summary>
        private int _fcmDaysRemaining;
        /// <summary>
        /// Written only by GameStarted and HandleFCMStatusChanged, so Tick reports each state
        /// change once.
        /// </summary>
        private FCMState _fcmState;

        /// <summary>
        /// Per-day amounts, which GetUnclaimedCurrencyRewards multiplies by the number of unclaimed
        /// days.
        /// </summary>
        public readonly List<ItemInfoInstance> DailyRewards = new List<ItemInfoInstance> {
            new ItemInfoInstance(Currency.HC, 10),
            new ItemInfoInstance(Currency.SC, 50),
            new ItemInfoInstance(Currency.Tokens, 100)
        };

        public readonly List<ItemInfoInstance> InstantRewards = new List<ItemInfoInstance> {
            new ItemInfoInstance(Currency.HC, 100),
            new ItemInfoInstance(Currency.SC, 500),
            new ItemInfoInstance(Currency.Tokens, 1000)
        };

        public readonly string RewardCatID = "CAT_027";

        /// <summary>
        /// Length of the AwaitingRenewal window that GetCurrentFCMState opens from the countdown
        /// date set in EndFCM.
        /// </summary>
        public readonly int HoursOfFCMRenewal = 24;

        [Inject]
        void Initialize(TimeManager timeManager, WorldManager worldManager, StartableManager startableManager, ItemManager itemManager, CatManager catManager, DataManager dataManager, ShopManager shopManager, CollectibleManager collectibleManager)
        {
            _timeManager = timeManager;
            _worldManager = worldManager;
            _startableManager = startableManager;
            _itemManager = itemManager;
            _catManager = catManager;
            _dataManager = dataManager;
            _shopManager = shopManager;
            _collectibleManager = collectibleManager;

            _startableManager.RegisterForStartup(this);
            _startableManager.RegisterForTickUpdates(this);

            // These subscriptions give each event at least one listener, which the unguarded
            // invocations elsewhere depend on.
            OnCurrencyRewardStatusUpdated += HandleNewCurrencyRewardAvailable;
            OnFCMDayTickOver += HandleOnFCMDayTickOver;
            OnFCMEnded += HandleFCMEnded;
            OnFCMStatusChanged += HandleFCMStatusChanged;
        }

        public void GameStarted()
        {
            _daysCurrencyRewardLeftUnclaimed = GetNumDaysBonusCurrencyLeftUnclaimed();
            _fcmDaysRemaining = GetRemainingFCMTime().Days;
            OnCurrencyRewardStatusUpdated(GetUnclaimedCurrencyRewards());

            // Stored directly rather than raised through OnFCMStatusChanged, so startup produces
            // no status event.
            _fcmState = GetCurrentFCMState();
        }

        public void RenewFCMForDays(int days) {
            _worldManager.SetFCMActiveStatus(true);
            // The claimed date passes a day offset of -1 to Midnight, while the start date on the
            // next line uses 0.
            UpdateBonusCurrencyClaimedDate(_timeManager.GetLocalisedTime(), -1);
            UpdateFCMStartedDate(_timeManager.GetLocalisedTime());
            _worldManager.RenewFCMForDays(days);
            OnCurrencyRewardStatusUpdated(GetUnclaimedCurrencyRewards());
        }

        public void AppendDaysToFCM(int days)
        {
            Debug.LogFormat("Appending days: {0}", days);

            // A current member keeps the existing start date and only lengthens the term: a 30-day
            // term with 7 appended stores 37. Anyone else gets a fresh term of just the given
            // days.
            if (IsPlayerFCM())
            {
                _worldManager.RenewFCMForDays(_worldManager.GetFCMDaysRenewedFor() + days);
                return;
            }

            RenewFCMForDays(days);
        }

        public void EndFCM()
        {
            _worldManager.SetFCMActiveStatus(false);
            // The countdown date starts the HoursOfFCMRenewal window during which
            // GetCurrentFCMState reports AwaitingRenewal.
            _worldManager.SetFCMRenewalCountdownDate(_timeManager.Midnight(_timeManager.GetLocalisedTime()));

            // The rewards must be computed before UpdateCurrencyClaimedDate moves the claimed
            // date, which would change the day count they are based on.
            List<ItemInfoInstance> rewardsToClaim = GetUnclaimedCurrencyRewards();
            foreach(ItemInfoInstance reward in rewardsToClaim) {
                _itemManager.GiveItem(reward, false);
            }
            UpdateCurrencyClaimedDate();
            OnFCMEnded();
        }

        public void WipeFCM() {
            // Unlike EndFCM, this pays out no outstanding rewards and sets no countdown date.
            _worldManager.WipeFCM();
            OnFCMEnded();
        }

        void HandleNewCurrencyRewardAvailable(List<ItemInfoInstance> availableRewards)
        {
            // Re-reading the count here stops Tick from raising the reward event again until the
            // count grows.
            _daysCurrencyRewardLeftUnclaimed = GetNumDaysBonusCurrencyLeftUnclaimed();
        }

        void HandleFCMEnded()
        {}

        void HandleFCMStatusChanged(FCMState newState)
        {
            _fcmState = newState;
        }

        public void HandleOnFCMDayTickOver(int daysLeft)
        {
        }

        public void UpdateCurrencyClaimedDate()
        {
            UpdateBonusCurrencyClaimedDate(_timeManager.GetLocalisedTime());
            // The cache is set to 0 rather than re-read, so the next Tick raises the event if the
            // live count is still above 0.
            _daysCurrencyRewardLeftUnclaimed = 0;
            OnCurrencyRewardStatusUpdated(GetUnclaimedCurrencyRewards());
        }

        public void ClaimInstantCurrencyReward()
        {
            foreach(ItemInfoInstance reward in InstantRewards) {
                _itemManager.GiveItem(reward, true);
            }
        }

        public void UpdateBonusCurrencyClaimedDate(DateTime date, int dayOffset=0)
        {
            // Both date setters store the result of Midnight rather than the raw time, passing
            // dayOffset through to it.
            _worldManager.SetFCMLastBonusCurrencyClaimedDate(_timeManager.Midnight(date, dayOffset));
        }

        public void UpdateFCMStartedDate(DateTime time, int dayOffset=0)
        {
            _worldManager.SetFCMLastRenewalDate(_timeManager.Midnight(time, dayOffset));
        }

        public DateTime GetFCMExpirationDate()
        {
            // A 30-day term ends 30 days after the stored start midnight.
            return _worldManager.GetFCMLastRenewalDate() + TimeSpan.FromDays(_worldManager.GetFCMDaysRenewedFor());
        }

        public TimeSpan GetRemainingFCMTime()
        {
            return GetFCMExpirationDate() - _timeManager.GetLocalisedTime();
        }

        public int GetPortionalDaysOfMembershipRemaining()
        {
            TimeSpan fcmMembershipRemaining = GetRemainingFCMTime();
            if (fcmMembershipRemaining <= TimeSpan.Zero)
            {
                return 0;
            }
            // Counts any started day as a whole day: 2.3 days gives 3, and exactly 2.0 also gives
            // 3, because the cast drops the fraction before 1 is added. While any time remains the
            // result is at least 1, so Tick ends membership only when this returns 0.
            return (int)fcmMembershipRemaining.TotalDays + 1;
        }

        public long GetNumDaysBonusCurrencyLeftUnclaimed()
        {
            // TimeSpan.Days drops the partial day, so 2 days 23 hours counts as 2. A claimed date
            // later than now gives 0 or a negative count.
            return (_timeManager.GetLocalisedTime() - _worldManager.GetFCMLastBonusCurrencyClaimedDate()).Days;
        }

        public List<ItemInfoInstance> GetUnclaimedCurrencyRewards()
        {
            List<ItemInfoInstance> rewards = new List<ItemInfoInstance>();
            foreach(ItemInfoInstance reward in DailyRewards)
            {
                // With 3 unclaimed days this yields HC 30, SC 150 and Tokens 300, and with 0 days
                // every quantity is 0. Each call builds new instances and leaves DailyRewards
                // untouched.
                rewards.Add(new ItemInfoInstance(reward.Currency, reward.Quantity * (int)GetNumDaysBonusCurrencyLeftUnclaimed()));
            }
            return rewards;
        }

        public Boolean DailyCurrencyIsAvailable()
        {
            Boolean bonusCurrencyAvailable = false;
            // Non-members never see rewards as available, even if unclaimed days have accumulated.
            if(IsPlayerFCM()) {
                foreach(ItemInfoInstance dailyReward in GetUnclaimedCurrencyRewards()) {
                    if(dailyReward.Quantity > 0) {
                        bonusCurrencyAvailable = true;
                    }
                }
            }
            return bonusCurrencyAvailable;
        }

        public bool IsPlayerFCM()
        {
            return _worldManager.GetIsPlayerFCM();
        }

        public FCMState GetCurrentFCMState()
        {
            // A member check comes first, then the renewal window, otherwise NonMember. With 24
            // hours, a countdown date at midnight keeps the player AwaitingRenewal until the
            // following midnight.
            if (IsPlayerFCM())
            {
                return FCMState.Member;
            }
            else if (_timeManager.GetLocalisedTime() < _worldManager.GetFCMRenewalCountdownDate() + TimeSpan.FromHours(HoursOfFCMRenewal))
            {
                return FCMState.AwaitingRenewal;
            }
            return FCMState.NonMember;
        }

        public void Tick()
        {
            // Don't bother calling the methods before the IAPManager is initialized
            if (!_shopManager.IAPManagerIsInitialised())
            {
                return;
            }

            // Both values are read before EndFCM can run below. On the tick that ends membership
            // the state therefore still reads Member, and AwaitingRenewal is reported on the next
            // tick.
            int daysOfMembershipRemaining   = GetPortionalDaysOfMembershipRemaining();
            FCMState currentFCMState        = GetCurrentFCMState();

            // Only a rise triggers the event. Its handler stores the new count, so one event fires
            // per newly counted day.
            if (GetNumDaysBonusCurrencyLeftUnclaimed() > _daysCurrencyRewardLeftUnclaimed)
            {
                OnCurrencyRewardStatusUpdated(GetUnclaimedCurrencyRewards());
            }

            if (daysOfMembershipRemaining != _fcmDaysRemaining)
            {
                _fcmDaysRemaining = daysOfMembershipRemaining;
                OnFCMDayTickOver(daysOfMembershipRemaining);
            }

            // EndFCM runs only while IsPlayerFCM still reports membership.
            if (daysOfMembershipRemaining < 1 && IsPlayerFCM())
            {
                EndFCM();
            }

            if (currentFCMState != _fcmState)
            {
                // HandleFCMStatusChanged stores the new state, so the same change is not raised on
                // later ticks.
                OnFCMStatusChanged(currentFCMState);
            }
        }

        public delegate void CurrencyRewardStatusUpdatedHandler(List<ItemInfoInstance> availableRewards);
        public delegate void FCMDayTickOverHandler(int daysRemaining);
        public delegate void FCMEndedHandler();
        public delegate void FCMStatusChangedHandler(FCMState newState);
    }
}
