/*
 * Drives the shared Cafe fixture through the goal hub once the tutorial is forced to its end.
 * xUnit builds one Cafe for the whole class but runs the constructor before every test, so each
 * test first pays out any remaining tutorial goals, closes dialogs and clears logged errors. Goal
 * state, the cheated clock and paid rewards carry over from one test to the next. Tests mark a
 * goal done by setting currentAmount to Amount, call GoalManager.Setup to act as a game start, and
 * use OpenGoals to reach the goal tab before reading its cards.
 */
using System;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Hub;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Goal;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Goals and news, once the tutorial is over: today's goals with their daily refresh, collecting a goal's
    /// reward and the all-complete bonus, a goal's help, the news stories. (The tutorial: TutorialTests.)
    /// </summary>
    public class GoalTests : IClassFixture<Cafe>
    {
        readonly Cafe cafe;
        readonly GoalManager goals;
        readonly WorldManager world;

        public GoalTests(Cafe cafe)
        {
            this.cafe = cafe;
            goals = cafe.Get<GoalManager>();
            world = cafe.Get<WorldManager>();
            FinishTutorial();
            cafe.Get<MenuManager>().DeselectAllButtons();
            cafe.CloseDialogs();     // the end of the tutorial says so in one
            cafe.Run("frames 40");
            // Errors logged during setup are dropped so that NoErrors at the end of a test judges
            // only that test's own steps.
            cafe.Errors.Clear();
        }

        /// <summary>The first cat adopted as a player does it, the other tutorial goals counted as done.</summary>
        void FinishTutorial()
        {
            cafe.AdoptFirstCat(60);
            // Once an earlier test has ended the tutorial, goal 0 is no longer a solo goal and
            // this branch is skipped.
            if (goals._goalInstances[0].SoloGoal)
            {
                // Each pass fills goal 0's progress to its Amount and pays it. The loop stops when
                // goal 0 is no longer solo or after six passes, so a goal that never moves on
                // cannot hang setup.
                for (int i = 0; i < 6 && goals._goalInstances[0].SoloGoal; i++)
                {
                    goals._goalInstances[0].currentAmount = goals._goalInstances[0].Amount;
                    goals.GiveReward(goals._goalInstances[0]);
                    cafe.Run("frames 30");
                }
                cafe.Run("frames 200");
            }
        }

        /// <summary>
        /// Taps the to-do button only when the goal controller isn't showing, then always selects
        /// the goal tab. This works whether a test left the hub closed, open on goals or open on
        /// news.
        /// </summary>
        GoalCardBase[] OpenGoals()
        {
            if (!cafe.Get<GoalController>().IsShowing)
            {
                cafe.Run("tap Canvas/ToDoButton", "frames 60");
            }
            cafe.Run("tap Canvas/HubContainer/Tabs/GoalTab", "frames 10");
            return cafe.Get<HubContainer>().GoalView.GetComponentsInChildren<GoalCardBase>();
        }

        [Fact]
        public void TheToDoButtonShowsTodaysThreeGoalsAndTheBonus()
        {
            GoalCardBase[] cards = OpenGoals();

            Assert.True(cafe.Get<HubContainer>().gameObject.activeSelf);
            Assert.Equal(3, cards.Length);
            // Card texts must match the goal instances one for one and in the same order.
            Assert.Equal(goals._goalInstances.Select(g => g.Description), cards.Select(c => c.transform.Find("DescriptionText").GetComponent<Text>().text));
            Assert.All(goals._goalInstances, g => Assert.False(g.SoloGoal));
            Transform bonus = cafe.Get<HubContainer>().GoalView.transform.Find("AllGoalsCompleteHolder");
            Assert.True(bonus.gameObject.activeSelf);
            // The bonus counter reads collected goals over three, e.g. "1/3" after one collect.
            Assert.Equal(goals.AllCompleteGoalInstance.currentAmount + "/3", bonus.Find("GoalBarHolder/AmountCompletedText").GetComponent<Text>().text);
            Assert.NotEqual("", cafe.Get<HubContainer>().GoalView.transform.Find("ResetHolder/ResetTextTimer").GetComponent<Text>().text);
            cafe.NoErrors();
        }

        [Fact]
        public void YesterdaysGoalsAreReplacedAtTheNextStartAndAFinishedOneIsMarkedPaid()
        {
            GoalInstance finished = goals._goalInstances[0];
            finished.currentAmount = finished.Amount;
            GoalInstance[] old = goals._goalInstances.ToArray();
            GoalInstance oldBonus = goals.AllCompleteGoalInstance;

            // On the same day Setup keeps the very same instances, compared in sequence.
            goals.Setup();      // the same day: kept
            Assert.Equal(old, goals._goalInstances);

            // The clock moves a day forward, and the shift stays in force for later tests on the
            // shared fixture.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(1));
            goals.Setup();      // as the game does when it starts

            // A goal finished but never collected is marked paid when it is replaced.
            Assert.True(finished.RewardGiven);
            // No instance from the old set survives into the new one.
            Assert.Empty(goals._goalInstances.Intersect(old));
            Assert.All(goals._goalInstances, g => Assert.Equal(cafe.Get<TimeManager>().GetLocalisedTime().Date, g.DayCreated.Date));
            Assert.NotSame(oldBonus, goals.AllCompleteGoalInstance);
            Assert.Equal(0, goals.AllCompleteGoalInstance.currentAmount);
            // The world keeps exactly three daily goals besides the all-complete bonus.
            Assert.Equal(3, world.GetAllGoals().Count(g => g.Type != GoalType.AllComplete));
            cafe.NoErrors();
        }

        [Fact]
        public void CollectingAFinishedGoalPaysItsRewardAndCountsTowardTheBonus()
        {
            GoalInstance goal = goals._goalInstances[0];
            goal.currentAmount = goal.Amount;       // done
            // The expected payout is the first gift built from the goal's reward type. If that
            // gift were 50 of some currency, the balance must rise by exactly 50.
            ItemInfoInstance reward = cafe.Get<ItemManager>().CreateGiftItemInstanceList(goal.RewardType)[0];
            long before = cafe.Get<InventoryManager>().GetCurrency(reward.Currency);
            // Each collected goal adds one to the bonus's progress.
            float bonusBefore = goals.AllCompleteGoalInstance.currentAmount;
            GoalCardBase[] cards = OpenGoals();
            GameObject collect = cards[0].transform.Find("GoalCollectButtonHolder").gameObject;
            Assert.True(collect.activeSelf);

            cafe.Run("tap " + Cafe.PathOf(collect.GetComponentInChildren<GoalCollectButton>()), "frames 150");

            Assert.True(goal.RewardGiven);
            Assert.False(collect.activeSelf);
            Assert.Equal(before + reward.Quantity, cafe.Get<InventoryManager>().GetCurrency(reward.Currency));
            Assert.Equal(bonusBefore + 1, goals.AllCompleteGoalInstance.currentAmount);
            cafe.NoErrors();
        }

        [Fact]
        public void AnUnfinishedGoalPaysNothingAndTheBonusPaysOnceWhenAllThreeAreCollected()
        {
            OpenGoals();
            GoalInstance unfinished = goals._goalInstances[1];
            unfinished.currentAmount = 0;
            // GiveReward on an unfinished goal hands back the same instance and leaves it unpaid.
            Assert.Same(unfinished, goals.GiveReward(unfinished));
            Assert.False(unfinished.RewardGiven);

            // Pays every goal still unpaid, including any left over from earlier tests, so that
            // all three count toward the bonus.
            foreach (GoalInstance goal in goals._goalInstances.Where(g => !g.RewardGiven))
            {
                goal.currentAmount = goal.Amount;
                goals.GiveReward(goal);
            }
            // At least three, since collects in earlier tests may already have counted.
            Assert.True(goals.AllCompleteGoalInstance.currentAmount >= 3);
            ItemInfoInstance bonus = cafe.Get<ItemManager>().CreateGiftItemInstanceList(goals.AllCompleteGoalInstance.RewardType)[0];
            long before = cafe.Get<InventoryManager>().GetCurrency(bonus.Currency);

            cafe.Run("frames 10", "tap Canvas/HubContainer/TaskView/AllGoalsCompleteHolder/GoalCollectButtonHolder/CollectButton", "frames 150");
            Assert.True(goals.AllCompleteGoalInstance.RewardGiven);
            Assert.Equal(before + bonus.Quantity, cafe.Get<InventoryManager>().GetCurrency(bonus.Currency));

            // A second payout of the bonus must leave the balance where the first one put it.
            goals.GiveReward(goals.AllCompleteGoalInstance);        // a second collect
            cafe.Run("frames 150");
            Assert.Equal(before + bonus.Quantity, cafe.Get<InventoryManager>().GetCurrency(bonus.Currency));
            cafe.NoErrors();
        }

        [Fact]
        public void ALevelUpGoalShowsTheCatsName()
        {
            // Moves up to 30 days, rebuilding the goals each time, until a level-up goal is drawn.
            // Single below fails if none or more than one appears.
            for (int day = 0; day < 30 && !goals._goalInstances.Any(g => g.Type == GoalType.LevelUpCats); day++)
            {
                cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(1));
                goals.Setup();      // as the game does when it starts
            }
            GoalInstance goal = goals._goalInstances.Single(g => g.Type == GoalType.LevelUpCats);

            GoalCardBase[] cards = OpenGoals();

            Assert.Equal("Level up Mochi", goal.Description);        // Mochi, the first cat, is the only one past level 0
            Assert.Contains(goal.Description, cards.Select(c => c.transform.Find("DescriptionText").GetComponent<Text>().text));
            cafe.NoErrors();
        }

        [Fact]
        public void ReadingACustomersProfileCountsOnceTowardTheFirstDaysProfileGoal()
        {
            GoalInstance goal = goals._goalInstances.Single(g => g.Type == GoalType.CheckBio);
            float before = goal.currentAmount;
            // The info icon's path hangs off the waiting customer's own object.
            string info = "tap " + Cafe.PathOf(cafe.WaitForCustomer()) + "/NameRenderer/InfoIcon";

            // The profile is opened and closed twice, yet the goal may count only one reading.
            cafe.Run(info, "frames 20", "key Escape", "frames 20", info, "frames 20", "key Escape", "frames 20");

            Assert.Equal(before + 1, goal.currentAmount);
            cafe.NoErrors();
        }

        [Fact]
        public void AGoalsHelpIconOpensTheHelpForItsType()
        {
            GoalCardBase[] cards = OpenGoals();
            GoalType type = goals._goalInstances[0].Type;

            cafe.Run("tap " + Cafe.PathOf(cards[0].GetComponentInChildren<GoalHelpButton>()), "frames 30");

            Transform help = cafe.Get<CatCafe.UI.ModalDialogue.ModalDialogueContainer>().ModalGoalHelperDialoguePanel.transform;
            Assert.True(help.gameObject.activeSelf);
            // The help title is looked up by the goal's type and localized before being sought
            // among the panel's texts.
            string title = cafe.Get<DataManager>().GoalHelpItemsDB.Items.First(h => h.Type == type).Title;
            Assert.Contains(cafe.Get<LocalizationManager>().GetString(title), help.GetComponentsInChildren<Text>().Select(t => t.text));

            cafe.Run("key Escape", "frames 30");
            Assert.False(help.gameObject.activeSelf);
            cafe.NoErrors();
        }

        [Fact]
        public void TheNewsTabShowsTheStoriesAndAStorysButtonOpensItsLink()
        {
            OpenGoals();
            cafe.Run("tap Canvas/HubContainer/Tabs/NewsTab", "frames 30");

            NewsView news = cafe.Get<HubContainer>().NewsView;
            Assert.True(news.gameObject.activeSelf);
            Assert.False(cafe.Get<HubContainer>().GoalView.gameObject.activeSelf);
            // Assert.Single returns the one news item and fails on zero or several.
            NewsItem item = Assert.Single(news.GetComponentsInChildren<NewsItem>());
            Assert.Equal("Welcome to the café!", item.transform.Find("StoryTitle").GetComponent<Text>().text);

            // The recorded links are cleared so that only this button's tap is compared.
            Application.OpenedUrls.Clear();
            cafe.Run("tap Canvas/HubContainer/NewsView/NewsViewport/ScrollableContent/Content/NewsItem/Button");
            Assert.Equal(new[] { "https://example.com/news" }, Application.OpenedUrls);
            cafe.NoErrors();
        }
    }
}
