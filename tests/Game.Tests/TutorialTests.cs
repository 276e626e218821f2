/*
 * Checks the tutorial through one shared Cafe fixture. The first test checks the state that a
 * first start leaves, then adopts the cat through the UI and expects the next goal on the card,
 * along with its help dialog. The second test moves the clock two days ahead and checks that the
 * solo goal in slot 0 is neither reset nor replaced. Both read the goal manager's slots directly,
 * and the card's text is compared with the localized description of the goal in slot 0.
 */
using System;
using System.Linq;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial of a first game: the gift at the start, then one goal at a time on the tutorial card.</summary>
    public class TutorialTests : IClassFixture<Cafe>
    {
        readonly Cafe cafe;

        public TutorialTests(Cafe cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void AFirstGameGivesTheFirstCatAndLeadsThroughTheTutorialGoalsOneAtATime()
        {
            WorldManager world = cafe.Get<WorldManager>();
            GoalManager goals = cafe.Get<GoalManager>();
            LocalizationManager text = cafe.Get<LocalizationManager>();
            Text description = EngineHost.FindPath("Canvas/TutorialContainer/Card/Description").GetComponent<Text>();

            // The first-time flag is already cleared once the fixture's game has started.
            Assert.False(world.GetInventory().firstTimePlaying);
            CatInstance cat = Assert.Single(world.GetAllCats());
            Assert.Equal("CAT_003", cat.ItemID);
            Assert.Equal(0, cat.Level);
            // Slot 0 holds the current tutorial goal and slot 1 is empty, so only one goal is set.
            GoalInstance adopt = goals._goalInstances[0];
            Assert.Equal("t_adopt_001", adopt.ItemID);
            Assert.Null(goals._goalInstances[1]);
            Assert.Equal(text.GetString(adopt.Description), description.text);

            cafe.Run("tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton", "frames 30",
                "tap Canvas/CatInventory/BG/Viewport/Content/CatInventoryCard", "frames 30",
                "tap Canvas/CatInfoContainer/Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton", "frames 30");
            cafe.Get<MenuManager>().DeselectAllButtons();
            // The 150 frames give the reward and the next goal time to appear.
            cafe.Run("frames 150");

            Assert.Equal(1, cat.Level);
            Assert.True(adopt.RewardGiven);
            // After the reward, slot 0 holds a new goal object, the next tutorial step.
            GoalInstance next = goals._goalInstances[0];
            Assert.Equal("t_assign1", next.ItemID);
            Assert.True(next.SoloGoal);
            Assert.Equal(text.GetString(next.Description), description.text);

            // The card's help icon opens the help for its goal's type.
            cafe.Run("tap Canvas/TutorialContainer/Card/HelpIcon", "frames 30");
            Transform help = cafe.Get<CatCafe.UI.ModalDialogue.ModalDialogueContainer>().ModalGoalHelperDialoguePanel.transform;
            Assert.True(help.gameObject.activeSelf);
            // The help title is the first help item whose type matches the goal's type.
            string title = cafe.Get<DataManager>().GoalHelpItemsDB.Items.First(h => h.Type == next.Type).Title;
            Assert.Contains(text.GetString(title), help.GetComponentsInChildren<Text>().Select(t => t.text));
            // Escape closes the help dialog before the error check.
            cafe.Run("key Escape", "frames 30");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ATutorialGoalOutlastsTheDayItWasSetOn()
        {
            GoalManager goals = cafe.Get<GoalManager>();
            GoalInstance solo = goals._goalInstances[0];
            Assert.True(solo.SoloGoal);

            // Moves the game clock two days ahead, past any daily reset time.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(2));
            // The reset check must report no reset, even though two days have passed.
            Assert.False(goals.CheckGoalsDailyReset());
            // Setup runs again after the time jump, and slot 0 must still hold the very same goal
            // object.
            goals.Setup();

            Assert.Same(solo, goals._goalInstances[0]);
            Assert.Empty(cafe.Errors);
        }
    }
}
