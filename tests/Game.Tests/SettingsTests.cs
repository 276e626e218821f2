/*
 * Checks the settings panel of a new guest against the state behind it: the shown account text
 * against the account, world and localization managers, and each slider and toggle against the
 * audio manager, the inventory or PlayerPrefs. Every test shares one Cafe fixture, and xUnit
 * builds a new class instance for each test, so the constructor runs before every test and opens
 * the panel only when it is hidden. Tests that change a global setting restore it in a finally
 * block, so later tests see the device language again.
 */
using System;
using System.Globalization;
using System.Linq;
using CatCafe.Data;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Settings and support in the café of a new guest (account info, volumes, notification toggles and
    /// graphics mode, help and the support badge, community and legal links, device language).
    /// The login screen's help is tapped in LoginTests.
    /// </summary>
    public class SettingsTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// The side button that opens the panel; the help test also finds the support badge as a
        /// child of this path.
        /// </summary>
        const string SettingsButton = "SideButtonsCanvas/SideButtonsPanel/SettingsButtonRoot/Button";
        const string Panel = "Canvas/SettingsContainer";
        /// <summary>
        /// Ends with a slash so that a child's name can be appended directly, as in Account and
        /// Community below.
        /// </summary>
        const string Content = Panel + "/Window/ScrollView/Viewport/Content/";
        const string Account = Content + "AccountDataSettings/";
        const string Community = Content + "CommunityAndSoundSettings/Community/";

        readonly Cafe _cafe;

        public SettingsTests(Cafe cafe)
        {
            _cafe = cafe;
            // An earlier test may have left the panel open or closed it (the first test taps its
            // close button), so tapping happens only when the panel is hidden.
            if (!Cafe.Shown(Panel))
            {
                // The frames let the panel appear before the test looks up its children by path.
                _cafe.Run("tap " + SettingsButton, "frames 20");
            }
        }

        [Fact]
        public void SettingsShowTheGuestAccountWithItsLevelAndDatesAndClose()
        {
            // Each shown field must match the value its manager holds; the name field is the
            // localized guest title, not a stored name.
            Assert.Equal(_cafe.Get<PlayerAccountManager>().AccountID, Cafe.TextAt(Account + "UserIDText"));
            Assert.Equal(_cafe.Get<LocalizationManager>().GetString("GUEST_PASS_TITLE_1"), Cafe.TextAt(Account + "NameText"));
            Assert.Equal(_cafe.Get<WorldManager>().GetInventory().Level.ToString(), Cafe.TextAt(Account + "LevelText"));
            // The guest was made today: started and updated show the date as month/day/year.
            string today = DateTime.Now.ToString("M/d/yy", CultureInfo.InvariantCulture);
            Assert.Equal(today, Cafe.TextAt(Account + "StartedText"));
            Assert.Equal(today, Cafe.TextAt(Account + "UpdatedText"));
            // A guest account still offers registration, and the development menu area stays
            // hidden.
            Assert.True(Cafe.Shown(Account + "RegisterButton"));
            Assert.False(Cafe.Shown(Content + "DevMenuArea1"));

            // The close button is tapped by path, and 30 frames pass so the panel can hide before
            // the checks.
            _cafe.Run("tap " + Panel + "/Window/FakeCloseButton", "frames 30");

            Assert.False(Cafe.Shown(Panel));
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void VolumesChosenOnTheSlidersAreAppliedAndKept()
        {
            // A finger takes each slider's knob from its middle: music to a fifth, sound effects to seven tenths.
            _cafe.Run("drag " + Content + "CommunityAndSoundSettings/Sound/MusicSlider +-30,+0",
                "drag " + Content + "CommunityAndSoundSettings/Sound/SFXSlider +20,+0");

            // Both knobs start at 0.5, so the drags of -30 and +20 give 0.5 - 0.30 = 0.2 and 0.5 +
            // 0.20 = 0.7, one hundredth per unit of drag; the precision 3 compares the values
            // rounded to three decimals.
            Assert.Equal(0.2f, _cafe.Get<AudioManager>().MusicVolume, 3);
            Assert.Equal(0.7f, _cafe.Get<AudioManager>().SFXVolume, 3);
            // The same values must also be written to PlayerPrefs under these keys, so they are
            // kept beyond the running game.
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVolume"), 3);
            Assert.Equal(0.7f, PlayerPrefs.GetFloat("SFXVolume"), 3);
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void NotificationAndGraphicsTogglesAreStored()
        {
            // The starting values are read first, so the test holds whatever earlier tests left;
            // each tap must flip its value once.
            InventoryInstance inventory = _cafe.Get<WorldManager>().GetInventory();
            bool customers = inventory.AllowCustomerNotifications;
            bool baskets = inventory.AllowBasketNotifications;
            bool freeBaskets = inventory.AllowFreeBasketNotifications;
            int lowGraphics = PlayerPrefs.GetInt("LowGraphicsMode");

            _cafe.Run(
                "tap " + Content + "NotificationSettings/CustomersDoneToggle",
                "tap " + Content + "NotificationSettings/DeliveryReadyToggle",
                "tap " + Content + "NotificationSettings/BonusChestReadyToggle",
                "tap " + Content + "TermsOfService/HighGraphicsModeToggle");

            // The same inventory object is read again after the taps, so these checks see the
            // values the toggles wrote.
            Assert.Equal(!customers, inventory.AllowCustomerNotifications);
            Assert.Equal(!baskets, inventory.AllowBasketNotifications);
            Assert.Equal(!freeBaskets, inventory.AllowFreeBasketNotifications);
            // The stored int is 0 or 1, and 1 - x flips it: 0 becomes 1 and 1 becomes 0. The
            // high-graphics toggle writes the low-graphics key.
            Assert.Equal(1 - lowGraphics, PlayerPrefs.GetInt("LowGraphicsMode"));
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void HelpOpensTheFaqAndClearsTheSupportBadge()
        {
            const string badge = SettingsButton + "/HelpshiftAttentionBadge";
            // The count arrives as a string; any unread count above zero must make the badge show.
            _cafe.Get<SupportManager>().didReceiveUnreadMessagesCount("2");     // Helpshift's callback
            Assert.True(Cafe.Shown(badge));

            _cafe.Run("tap " + Community + "Help");

            // Only the last opened URL is checked, because Application.OpenedUrls keeps growing
            // over the shared fixture.
            Assert.Equal("https://helpdesk.example/a/faq", Application.OpenedUrls.Last());
            // Opening help must also clear the unread badge.
            Assert.False(Cafe.Shown(badge));
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void CommunityAndLegalButtonsOpenTheirPages()
        {
            // Earlier tests in the fixture have already opened pages; skipping this many leaves
            // exactly the four opened here.
            int opened = Application.OpenedUrls.Count;

            _cafe.Run(
                "tap " + Community + "Facebook",
                "tap " + Community + "Twitter",
                "tap " + Content + "TermsOfService/ButtonHolder/TermsOfService",
                "tap " + Content + "TermsOfService/ButtonHolder/PrivacyPolicy");

            // The expected order is the order of the taps: the two community pages, then terms of
            // service, then the privacy policy.
            Assert.Equal(new[]
            {
                "https://www.facebook.com/examplegamepage/",
                "https://www.twitter.com/examplegamepage",
                "http://www.studio.example/termsofservice/",
                "http://www.studio.example/privacypolicy/"
            }, Application.OpenedUrls.Skip(opened));
        }

        [Fact]
        public void TextsComeFromTheDeviceLanguagesTable()
        {
            // Without an override, the localization manager uses the device's system language.
            Assert.Equal(Application.systemLanguage, _cafe.Get<LocalizationManager>().Language);
            // The table is loaded from the resource named after the language enum value and parsed
            // into its string entries.
            var table = JsonHelper.FromJson<LocalizationStringData>(
                Resources.Load<TextAsset>("Data/LocalizationData/" + Application.systemLanguage).text);

            // Single throws when the key is missing or appears twice, so the table must hold
            // exactly one entry for the guest title.
            Assert.Equal(table.Single(s => s.Key == "GUEST_PASS_TITLE_1").String, Cafe.TextAt(Account + "NameText"));
        }

        [Fact]
        public void LanguageWithoutATableOfItsOwnFallsBackToEnglish()
        {
            GlobalSettings global = _cafe.Get<GlobalSettings>();
            DataManager data = _cafe.Get<DataManager>();
            LocalizationManager localization = _cafe.Get<LocalizationManager>();
            try
            {
                // The override must be set before LoadLocalStrings, which reads these settings
                // when it reloads the strings.
                global.OverrideLanguage = true;
                global.Language = SystemLanguage.Japanese;
                data.LoadLocalStrings();

                // The manager reports the chosen language even though the strings come from the
                // English table.
                Assert.Equal(SystemLanguage.Japanese, localization.Language);
                Assert.Equal("Guest", localization.GetString("GUEST_PASS_TITLE_1"));
                // An unknown key returns this message text instead of throwing.
                Assert.Equal("Key not found: NO_SUCH_KEY", localization.GetString("NO_SUCH_KEY"));
            }
            finally
            {
                // The override is cleared and the strings reloaded even when an assertion fails,
                // so the next tests in the fixture see the device language again.
                global.OverrideLanguage = false;
                data.LoadLocalStrings();
            }
        }
    }
}
