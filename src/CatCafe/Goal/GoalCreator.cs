/*
 * Builds randomised cafe goals from template data and registers each one with the world before
 * handing it back. GetNewGoal first takes queued burnt-in goal IDs from the inventory, one per
 * call. Only when none remain does it draw a random non-AllComplete template, skip any listed
 * types, and dispatch on the type to a private builder. Builders fill a GoalItemData with a target
 * amount, a "RewardType:amount" reward string drawn from the template's range and passed through
 * DoSmartRoundingOnInt, and a localised description and icon. AllComplete goals come only from
 * CreateAllCompleteGoal. All dependencies arrive through the Zenject-injected Initialise, which
 * has to run before any goal is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using Zenject;
using Newtonsoft.Json;

namespace CatCafe.Goal
{
    public class GoalCreator
    {
        //  Dependencies
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private LocalizationManager _localizationManager;
        private TimeManager _timeManager;
        private IGEventManager _igEventManager;
        private CatManager _catManager;

        /// <summary>
        /// Zenject calls this method-injection hook after construction. It only stores the
        /// references, and every goal-building method reads them.
        /// </summary>
        [Inject]
        public void Initialise(WorldManager worldManager, DataManager dataManager,
                                    LocalizationManager localizationManager,
                                    TimeManager timeManager,
                                    IGEventManager iGEventManager,
                                    CatManager catManager)
        {
            this._worldManager = worldManager;
            this._dataManager = dataManager;
            this._localizationManager = localizationManager;
            this._timeManager = timeManager;
            this._igEventManager = iGEventManager;
            this._catManager = catManager;
        }

        /// <summary>
        /// Picks one AllComplete template through the RandomItem extension and passes it to the
        /// overload below, so the result is also added to the world.
        /// </summary>
        public GoalInstance CreateAllCompleteGoal()
        {
            return CreateAllCompleteGoal(_dataManager.GoalCreationItemsDB.Items.Where(i => i.GoalType == GoalType.AllComplete).ToList().RandomItem());
        }

        public GoalInstance CreateAllCompleteGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.AllComplete;
            // The target is fixed at 3 for AllComplete goals; the template's MinTarget and
            // MaxTarget are not read here.
            goalItem.Amount = 3;

            // Unity's int Random.Range excludes the maximum, so MinReward 100 and MaxReward 200
            // draws 100 to 199. A draw of 147 rounds to 150 and gives "<RewardType>:150". A draw
            // of 105 gives 10.5 tens, which Math.Round sends to the even 10, so the result is 100.
            string rewardType = $"{goalCreationData.RewardType+":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";
            string description = _localizationManager.GetString("GOAL_ALLCOMPLETE");
            // The "n0" format groups digits by the current culture and drops decimals, for example
            // 1500 becomes "1,500" in US English.
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.SC;

            // Timestamped with the localised time, like regular goals. Burnt-in goals use GetTime
            // instead.
            GoalInstance newGoal = new GoalInstance(goalItem, _timeManager.GetLocalisedTime());

            // The goal is registered here, so callers receive an instance that is already in the
            // world.
            _worldManager.AddGoal(newGoal);

            return newGoal;
        }

        /// <summary>
        /// typesToIgnore only filters the random draw. A queued burnt-in goal is returned whatever
        /// its type.
        /// </summary>
        public GoalInstance GetNewGoal(GoalType[] typesToIgnore)
        {
            GoalItemData goalItem = null;
            // First check to see if we have a burnt in goal to use first
            if (_worldManager.GetInventory().BurntInGoalIDs.Any())
            {
                // Always takes the head of the list and removes it, so burnt-in goals come out in
                // stored order, one per call. Remove drops only the first occurrence, so a
                // duplicated ID is served once per occurrence.
                string burntInGoalID = _worldManager.GetInventory().BurntInGoalIDs[0];

                _worldManager.GetInventory().BurntInGoalIDs.Remove(burntInGoalID);

                // Burnt-in IDs name fixed definitions in GoalItemsDB rather than creation
                // templates, so their amounts and rewards are not randomised.
                goalItem = _dataManager.GoalItemsDB.Items.Where(i => i.ID == burntInGoalID).FirstOrDefault();

                GoalInstance newBurntInGoal = new GoalInstance(goalItem, _timeManager.GetTime());
                newBurntInGoal.IsBurntIn = true;
                // Solo goals seed their progress from the current world state. Other burnt-in
                // goals treat their stored Description as a localisation key and replace it with
                // the translated text.
                if (goalItem.SoloGoal)
                {
                    newBurntInGoal.currentAmount = getInitalAmountForSoloGoal(goalItem);
                }
                else
                {
                    newBurntInGoal.Description = _localizationManager.GetString(newBurntInGoal.Description);
                }

                _worldManager.AddGoal(newBurntInGoal);

                return newBurntInGoal;
            }

            // Now handle the creation of regular goals
            bool typeToIgnore = false;
            GoalCreationItemData goalCreationData = _dataManager.GoalCreationItemsDB.Items[Random.Range(0, _dataManager.GoalCreationItemsDB.Items.Count)];
            // AllComplete templates are left out because they are built only through
            // CreateAllCompleteGoal.
            List<GoalCreationItemData> regularItems = _dataManager.GoalCreationItemsDB.Items.Where(i => (i.GoalType != GoalType.AllComplete)).ToList();
            // typeToIgnore is true when the current draw is acceptable. It starts false, so the
            // body runs at least once.
            while (!typeToIgnore)
            {
                // Redraws until the type is not in typesToIgnore. Only non-AllComplete entries
                // are drawn from. If every one of their types is ignored, this loop never exits.
                goalCreationData = regularItems[Random.Range(0, regularItems.Count)];
                // The draw is assumed acceptable until a match with an ignored type resets the
                // flag. For example, with {Earn, Photo} ignored, an Earn draw loops again and a
                // CheckBio draw exits. Each draw is uniform over templates, so a type with more
                // templates comes up more often.
                typeToIgnore = true;
                for (int i = 0; i < typesToIgnore.Length; i++)
                {
                    if (goalCreationData.GoalType == typesToIgnore[i])
                    {
                        typeToIgnore = false;
                        break;
                    }
                }

            }

            // Each builder only returns data. The wrapping, timestamp and registration below
            // happen once for every type.
            switch (goalCreationData.GoalType)
            {
                case (GoalType.Assign):
                    {
                        goalItem = CreateAssignGoal(goalCreationData);
                        break;
                    }

                case (GoalType.AssignCat):
                    {
                        goalItem = CreateAssignCatGoal(goalCreationData);
                        break;
                    }

                case (GoalType.AssignTrait):
                    {
                        goalItem = CreateAssignTraitGoal(goalCreationData);
                        break;
                    }

                case (GoalType.Minigame):
                    {
                        goalItem = CreateMinigameGoal(goalCreationData);
                        break;
                    }

                case (GoalType.Earn):
                    {
                        goalItem = CreateEarnGoal(goalCreationData);
                        break;
                    }

                case (GoalType.LevelUpCats):
                    {
                        goalItem = CreateLevelUpCatGoal(goalCreationData);
                        break;
                    }

                case (GoalType.OpenBaskets):
                    {
                        goalItem = CreateOpenBasketsGoal(goalCreationData);
                        break;
                    }

                case (GoalType.CheckBio):
                    {
                        goalItem = CreateCheckBioGoal(goalCreationData);
                        break;
                    }

                case (GoalType.EarnBasket):
                    {
                        goalItem = CreateEarnBasketsGoal(goalCreationData);
                        break;
                    }

                // StartBasket is built by its own builder, which uses the StartBasket event.
                case (GoalType.StartBasket):
                    {
                        goalItem = CreateStartBasketGoal(goalCreationData);
                        break;
                    }

                // TapCollectable likewise uses its own builder.
                case (GoalType.TapCollectable):
                    {
                        goalItem = CreateTapCollectableBasketGoal(goalCreationData);
                        break;
                    }

                case (GoalType.Photo):
                    {
                        goalItem = CreatePhotoGoal(goalCreationData);
                        break;
                    }
            }

            // If the drawn type has no case above, such as AdoptCat, goalItem is still null
            // when it reaches the GoalInstance constructor.
            GoalInstance newGoal = new GoalInstance(goalItem, _timeManager.GetLocalisedTime());

            _worldManager.AddGoal(newGoal);

            return newGoal;

        }

        /// <summary>
        /// Gets the initial amount for solo goal.
        /// </summary>
        /// <returns>The initial amount for solo goal.</returns>
        /// <param name="goalData">Goal data.</param>
        private float getInitalAmountForSoloGoal(GoalItemData goalData)
        {
            // Types without a case start at 0. The other cases count work already visible in the
            // world, so it counts toward the new goal.
            float tempInitAmount;
            switch (goalData.Type)
            {
                case (GoalType.Assign):
                    {
                        // An interaction counts when its end time (start plus suspend duration
                        // plus session time) is more than 10 seconds after now. The long cast
                        // truncates, so 10.9 seconds left becomes 10 and is excluded, while 11.2
                        // seconds becomes 11 and counts. Finished interactions give negative
                        // values and are excluded.
                        var ongoingCatInteractions = _worldManager.GetAllCatInteractions().Where(i => (long)(i.InteractionStartTime + i.InteractionSuspendDuration + i.SessionTime - _timeManager.GetTime()).TotalSeconds > 10).ToList();
                        tempInitAmount = ongoingCatInteractions.Count;
                        break;
                    }

                case (GoalType.LevelUpCats):
                    {
                        // Only cats above level 1 count, so cats that have never levelled add
                        // nothing.
                        List<CatInstance> levelledUpCats = _worldManager.GetAllCats().Where(i => i.Level > 1).ToList();
                        tempInitAmount = levelledUpCats.Count();
                        break;
                    }

                case (GoalType.StartBasket):
                    {
                        // Counts earned deliveries whose timer is already counting down.
                        var cooldownBaskets = _worldManager.GetAllEarnedDeliveries().Where(i => i.TimerIsCountingDown == true).ToList(); // Make sure the basket has cooldown
                        tempInitAmount = cooldownBaskets.Count();
                        break;
                    }

                case (GoalType.OpenBaskets):
                    {
                        // The goal with ID t_openbasket1 always starts at 0. Any other OpenBaskets
                        // solo goal starts at 1 when there are no earned deliveries and at 0 when
                        // there is at least one.
                        if (goalData.ID != "t_openbasket1")
                        {
                            if (_worldManager.GetAllEarnedDeliveries().ToList().Count == 0)
                                tempInitAmount = 1;
                            else
                                tempInitAmount = 0;
                        }
                        else
                        {
                            tempInitAmount = 0;
                        }

                        break;
                    }

                case (GoalType.Earn):
                    {
                        // Progress starts from the TotalHeartsEarned of the cat whose ItemID
                        // matches the goal's CatID.
                        CatInstance cat = _worldManager.GetCatForItemID(goalData.CatID);

                        tempInitAmount = cat.TotalHeartsEarned;
                        break;
                    }


                default:
                    {
                        tempInitAmount = 0;
                        break;
                    }
            }
            // Returned as a float, so the integer counts above are widened.
            return tempInitAmount;
        }

        private GoalItemData CreateAssignGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.Assign;
            // For example, MinTarget 20 and MaxTarget 40 draws 20 to 39. A draw of 37 is 7.4
            // fives, which rounds to 7, so the target is 35. Targets of 10 or less stay unrounded.
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";
            string description = _localizationManager.GetString("GOAL_ASSIGN");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.Tokens;
            // Progress on plain assign goals is fed by CustomerInteraction events.
            goalItem.EventType = TrackedEvent.CustomerInteraction;

            return goalItem;
        }

        private GoalItemData CreateAssignCatGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.AssignCat;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";
            // The target cat is chosen among cats with Level above 0. Its ItemID is stored so the
            // goal follows that one cat.
            goalItem.CatID = _worldManager.GetAllCats().Where(i => i.Level > 0).ToArray().RandomItem().ItemID;
            string descriptionText = _localizationManager.GetString("GOAL_CAT_ASSIGN");
            // The cat data's Name is used as a localisation key. The cat name fills {0} and the
            // formatted amount fills {1}.
            string catName = _localizationManager.GetString((_worldManager.GetCatForItemID(goalItem.CatID).Data as CatItemData).Name);
            goalItem.Description = string.Format(descriptionText, catName, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.Tokens;
            goalItem.EventType = TrackedEvent.CustomerInteraction;

            return goalItem;
        }

        private GoalItemData CreateAssignTraitGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.AssignTrait;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            goalItem.CatID = _worldManager.GetAllCats().Where(i => i.Level > 0).ToArray().RandomItem().ItemID;
            CatInstance catInstance = _worldManager.GetCatForItemID(goalItem.CatID);
            CatItemData catData = catInstance.Data as CatItemData;
            // Only the cat's first trait is used. The stored CatID still names the cat the trait
            // was taken from.
            goalItem.Trait = catData.Traits[0];
            string traitText = _localizationManager.GetString("GOAL_TRAIT_ASSIGN");
            // The key is CAT_TRAIT_ followed by the trait's enum name in upper case.
            string translatedTrait = _localizationManager.GetString("CAT_TRAIT_" + goalItem.Trait.ToString().ToUpper());
            goalItem.Description = string.Format(traitText, translatedTrait, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.Tokens;
            goalItem.EventType = TrackedEvent.CustomerInteraction;

            return goalItem;
        }

        private GoalItemData CreateMinigameGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.Minigame;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";
            MinigameType[] enumValues = { MinigameType.Dropper, MinigameType.Monorail, MinigameType.Snatcher };
            // Random.Range(0, 3) yields 0, 1 or 2, so each of the three listed minigames is
            // equally likely. No other MinigameType value is ever chosen.
            goalItem.Minigame = enumValues[UnityEngine.Random.Range(0, enumValues.Length)];

            string descriptionOfText = _localizationManager.GetString("GOAL_MINIGAME");
            // For example, Monorail yields the key MINIGAME_NAME_MONORAIL.
            string minigameName = _localizationManager.GetString($"{"MINIGAME_NAME_"}{goalItem.Minigame.ToString().ToUpper()}");
            goalItem.Description = string.Format(descriptionOfText, minigameName, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.FurnitureIcon;
            goalItem.EventType = TrackedEvent.Minigame;

            return goalItem;
        }

        private GoalItemData CreateEarnGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.Earn;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            goalItem.CollectType = goalCreationData.CollectType;
            string descriptionText = _localizationManager.GetString("GOAL_EARN");
            // {1} receives the currency's raw enum name, not a localised word.
            goalItem.Description = string.Format(descriptionText, goalItem.Amount.ToString("n0"), goalItem.CollectType.ToString());
            goalItem.RewardType = rewardType;

            // The currency decides both the icon and the tracked event that advances the goal.
            switch (goalCreationData.CollectType)
            {
                case Currency.Hearts:
                    {
                        goalItem.GoalIcon = IconSpriteType.Hearts;
                        goalItem.EventType = TrackedEvent.EarnHeart;
                        break;
                    }

                case Currency.SC:
                    {
                        goalItem.GoalIcon = IconSpriteType.SC;
                        goalItem.EventType = TrackedEvent.EarnSC;
                        break;
                    }

                case Currency.Tokens:
                    {
                        goalItem.GoalIcon = IconSpriteType.Tokens;
                        goalItem.EventType = TrackedEvent.EarnFurnitureToken;
                        break;
                    }
                // Any other currency only logs. GoalIcon and EventType then keep whatever a new
                // GoalItemData holds.
                default:
                    Debug.Log($"CreateEarnGoal error: No tracked event type for Currency {goalCreationData.CollectType}");
                    break;
            }

            return goalItem;
        }

        private GoalItemData CreateLevelUpCatGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.LevelUpCats;
            // The target is fixed at one, and the template's target range is not read.
            goalItem.Amount = 1;

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";
            goalItem.CatID = _worldManager.GetAllCats().Where(i => i.Level > 0).ToArray().RandomItem().ItemID;
            string description = _localizationManager.GetString("GOAL_CAT_LEVEL_UP");
            // The cat's localised name fills placeholder {0}.
            goalItem.Description = string.Format(description, _localizationManager.GetString((_worldManager.GetCatForItemID(goalItem.CatID).Data as CatItemData).Name));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.Tokens;
            // Level-up goals are tagged with the CustomerInteraction event, like the assign goals.
            goalItem.EventType = TrackedEvent.CustomerInteraction;

            return goalItem;
        }

        private GoalItemData CreateCheckBioGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.CheckBio;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            string description = _localizationManager.GetString("GOAL_CHECK_BIO");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.NoteCard;
            // Progress comes from BioOpened events.
            goalItem.EventType = TrackedEvent.BioOpened;

            return goalItem;
        }

        private GoalItemData CreateOpenBasketsGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.OpenBaskets;
            // Target and reward follow the same range-then-round steps as the other builders.
            // Progress comes from BasketOpened events.
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            string description = _localizationManager.GetString("GOAL_OPEN_BASKETS");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.DeliveryBasketUncommon;
            goalItem.EventType = TrackedEvent.BasketOpened;


            return goalItem;
        }

        private GoalItemData CreateEarnBasketsGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.EarnBasket;
            // Progress comes from BasketEarned events, unlike the opened-basket goal above.
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            string description = _localizationManager.GetString("GOAL_EARN_BASKETS");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.DeliveryBasketUncommon;
            goalItem.EventType = TrackedEvent.BasketEarned;


            return goalItem;
        }

        private GoalItemData CreateStartBasketGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.StartBasket;
            // Progress comes from StartBasket events.
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            string description = _localizationManager.GetString("GOAL_Start_BASKETS");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.DeliveryBasketUncommon;
            goalItem.EventType = TrackedEvent.StartBasket;


            return goalItem;
        }

        private GoalItemData CreateTapCollectableBasketGoal(GoalCreationItemData goalCreationData)
        {
            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            // Only collectables of the template's currency count toward this goal.
            goalItem.Type = GoalType.TapCollectable;
            goalItem.CollectType = goalCreationData.CollectType;
            // The target range applies to taps on the chosen currency's collectables only.
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));

            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            string description = _localizationManager.GetString("GOAL_TAP_COLLECTABLES");
            goalItem.Description = string.Format(description, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.DeliveryBasketUncommon;
            goalItem.EventType = TrackedEvent.TapCollectable;


            return goalItem;
        }




        private GoalItemData CreatePhotoGoal(GoalCreationItemData goalCreationData)
        {
            // The photo objective comes from a separate snapshot table, drawn independently of the
            // goal template.
            SnapshotGoalData randomSnapshotGoalData = _dataManager.SnapshotGoalDataDB.GetRandomItem();

            // The int overload excludes the maximum, so RequiredCountMin 2 and RequiredCountMax 5
            // gives 2, 3 or 4.
            int randomRequiredCount = Random.Range(randomSnapshotGoalData.RequiredCountMin, randomSnapshotGoalData.RequiredCountMax);

            // "-" means no specific target. It stays unless the snapshot entry asks for a specific
            // target and its objective type is Cat.
            string objectiveItemID = "-";

            if(randomSnapshotGoalData.GenerateSpecificTarget)
            {
                if(randomSnapshotGoalData.SnapshotObjectiveType == SnapshotObjectiveType.Cat)
                {
                    // Any cat may be picked here, with no level filter, unlike the cat-based
                    // builders above.
                    var randomCatInstance = _worldManager.GetAllCats().RandomItem();

                    var density = randomCatInstance.Data as CatItemData;

                    objectiveItemID = density.ID;

                }
            }

            SnapshotObjectiveInstance objectiveInstance = new SnapshotObjectiveInstance(randomRequiredCount, objectiveItemID, randomSnapshotGoalData.SnapshotObjectiveType, randomSnapshotGoalData.SnapshotInteractionState);

            Debug.LogFormat("{0}", objectiveInstance);

            GoalItemData goalItem = new GoalItemData();
            goalItem.ID = goalCreationData.ID;
            goalItem.Type = GoalType.Photo;
            goalItem.Amount = DoSmartRoundingOnInt(Random.Range(goalCreationData.MinTarget, goalCreationData.MaxTarget));


            string rewardType = $"{goalCreationData.RewardType + ":"}{DoSmartRoundingOnInt(Random.Range(goalCreationData.MinReward, goalCreationData.MaxReward))}";

            // Get localisation key and set description
            string locKey = objectiveInstance.GetLocalisationKeyForObjective();

            // The localisation key depends on the objective, so the placeholders in the text
            // depend on it too.
            string descriptionOfText = _localizationManager.GetString(locKey);

            // Replace values

            if (objectiveInstance.SnapshotContentInstance.SnapshotObjectiveType == SnapshotObjectiveType.Cat)
            {
                // For a Cat objective with a specific target, {0} is the cat's localised name.
                // Without a specific target, {0} is the required count.
                if(objectiveInstance.SnapshotContentInstance.ItemID != "-")
                {
                    // First requires a match. With no cat whose ItemID equals the stored ID it
                    // throws InvalidOperationException.
                    var foundCat = _worldManager.GetAllCats().Where(i => i.ItemID == objectiveInstance.SnapshotContentInstance.ItemID).First();

                    var catData = foundCat.Data as CatItemData;

                    descriptionOfText = string.Format(descriptionOfText, _localizationManager.GetString(catData.Name));
                }else
                {
                    descriptionOfText = string.Format(descriptionOfText, objectiveInstance.RequiredCount);
                }
            }


            // Create the VarString SnapshotObjectiveInstance

            string serialisedObjectiveInstance = JsonConvert.SerializeObject(objectiveInstance);

            Debug.LogFormat("Serialised serialisedObjectiveInstance: {0}", serialisedObjectiveInstance);

            // The objective goes with the goal as JSON text in VarString, built with Newtonsoft's
            // default settings.
            goalItem.VarString = serialisedObjectiveInstance;

            // For non-Cat objectives this is the only substitution, so {0} receives Amount. For
            // Cat objectives the text has already been formatted once above.
            goalItem.Description = string.Format(descriptionOfText, goalItem.Amount.ToString("n0"));
            goalItem.RewardType = rewardType;
            goalItem.GoalIcon = IconSpriteType.Cactus;
            goalItem.EventType = TrackedEvent.TakeSnapshot;

            return goalItem;
        }

        // Rounds numbers for display
        private int DoSmartRoundingOnInt(int n)
        {
            // Values of 10 or less, including zero and negatives, are returned unchanged. Values
            // of 10000 and above are also returned unchanged.
            if (n <= 10)
            {
                return n;
            }
            else if (n <= 100)
            {
                // Values from 11 to 100 go to the nearest 5. For example, 37 becomes 35 and 98
                // becomes 100. A quotient never ends in .5 here, so no tie arises.
                return (5 * (int)Math.Round(n / 5.0));
            }
            else if (n < 1000)
            {
                // Values from 101 to 999 go to the nearest 10. Ties go to the even multiple under
                // Math.Round's default, so 105 becomes 100 and 115 becomes 120. Also, 998 rounds
                // up to 1000.
                return (10 * (int)Math.Round(n / 10.0));
            }
            else if (n < 10000)
            {
                // Values from 1000 to 9999 go to the nearest 50. For example, 1234 becomes 1250,
                // and the tie 1025 becomes 1000. A value such as 9990 rounds up to 10000.
                return (50 * (int)Math.Round(n / 50.0));
            }

            return n;
        }
    }
}
