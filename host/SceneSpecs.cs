// The start's scenes: for each component class, the named children its code looks up (path: components) and the
// components it takes from its own object (".: components"), as a Unity scene or prefab would have held them.
using System.Collections.Generic;

namespace Host
{
    /// <summary>
    /// Each value is a verbatim string that starts with a line break and carries indentation, so a
    /// reader has to trim each line and skip blank ones. Split each line at its first colon, and
    /// only then split the part after it on spaces. Paths can contain spaces, as in "Spine
    /// GameObject (Cat)/Base: MeshRenderer", while the component names listed after the colon never
    /// do. A line with no colon, such as "Window", names a child with no component. A parent path
    /// is not always given its own line: "CardHolder/Portrait" appears without a "CardHolder" line.
    /// </summary>
    static class SceneSpecs
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer. The initializer assigns through
        /// the indexer, so a repeated key would replace the earlier value instead of throwing. A
        /// class with no entry has no key: the indexer throws KeyNotFoundException for it, while
        /// TryGetValue returns false. Readonly only fixes the field's reference, so the dictionary
        /// can still be changed. Within a value, a path can appear on more than one line: ShopCard
        /// lists "PriceText" twice with different components. Some listed components are keys
        /// themselves, such as CatAnimator under CatBehaviour, and have their own entries.
        /// </summary>
        public static readonly Dictionary<string, string> Children = new Dictionary<string, string>
        {
            ["AnalyticInfo"] = @"
                Text: Text",
            ["AnimatedProgressBar"] = @"
                StaticBar: Image",
            ["BehaviourBase"] = @"
                .: BoxCollider2D",
            ["Blender"] = @"
                Blender
                Blender/Liquid: Image
                Blender/Shine: Image
                Glass
                Glass/Liquid: Image",
            ["BuildInfo"] = @"
                Text: Text",
            ["CatAnimator"] = @"
                Spine GameObject (Cat): SkeletonAnimation
                Spine GameObject (Cat)/Base: MeshRenderer
                Spine GameObject (Cat)/Head: MeshRenderer
                Spine GameObject (Cat)/L_Ear: MeshRenderer",
            ["CatBehaviour"] = @"
                .: NavigationAgent CircleCollider2D
                HeartRewards: RewardHeartsRenderer
                CatNameRenderer: CatNameRenderer
                CatRenderer: CatAnimator",
            ["CatCard"] = @"
                .: RectTransform
                CardHolder/Portrait: Image
                CardHolder/TraitAndLevelHolder/Trait/Trait1: Image
                CardHolder/BGOutline: Image
                CardHolder/TraitAndLevelHolder/LevelHolder/Level/LevelText: Text
                CardHolder/Name/NameText: Text LocalizedText
                DetailBarHolder
                DetailBarHolder/Match1: Image
                DetailBarHolder/Match2: Image
                DetailBarHolder/Match3: Image",
            ["CatInfoContainer"] = @"
                Window
                Window/InfoBG: ScrollRect
                Window/InfoBG/Mask/Container/Content
                Window/InfoBG/Mask/Container/Content/LevelUpReqs
                Window/InfoBG/Mask/Container/Content/LevelUpReqs/Content
                Window/Portrait
                Window/TraitAndLevelPanel
                Window/TraitAndLevelPanel/Traits
                Window/TraitAndLevelPanel/LevelStar
                Window/NamePanel
                Window/InfoBG/Mask/Container/Content/CatInfoArea
                Window/InfoBG/Mask/Container/Content/LevelUpSection
                Window/InfoBG/Mask/Container/Content/LevelUpSection/TopUpItemsButton: CustomButton
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton: CustomButton
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpBenefits
                Window/TraitAndLevelPanel/BadgeHolder
                Spine GameObject (Cat): SkeletonAnimation
                Camera: Camera
                Window/Portrait/RawImage: RawImage
                Window/NamePanel/Name: Text LocalizedText
                Window/TraitAndLevelPanel/LevelStar/Text: Text
                Window/TraitAndLevelPanel/Traits/Trait1: Image
                Window/InfoBG/Mask/Container/Content/LevelUpSection/TopUpItemsButton/Cost/CostValue: Text
                Window/InfoBG/Mask/Container/Content/LevelUpSection/TopUpItemsButton/Cover: Image
                Window/InfoBG/Mask/Container/Content/LevelUpSection/TopUpItemsButton/TopUpText: Text
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/Cost/CostValue: Text
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/Cover: Image
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpText: Text LocalizedText
                Window/Curtains: SkeletonGraphic
                Window/InfoBG/Mask/Container/Content/CatInfoArea/Breed/ColourText: Text LocalizedText
                Window/InfoBG/Mask/Container/Content/CatInfoArea/Coat/CoatText: Text LocalizedText
                Window/InfoBG/Mask/Container/Content/CatInfoArea/RarityHolder/RarityText: Text LocalizedText
                Window/InfoBG/Mask/Container/Content/LargeDescription: Text LocalizedText
                Window/InfoBG/Mask/Container/Content/AdoptDescription: Text
                Window/Portrait/PortraitBGOutline: Image
                Window/InfoBG/Mask/Container/Content/LevelUpReqs/Content/HeartMeter: HeartMeter
                Window/InfoBG/Mask/Container/Content/CatPromotion: Text LocalizedText
                Window/InfoBG/Mask/Container/Content/MaterialsRequired: Text
                PersonalityTooltip: PersonalityTooltip
                RequirementTooltip: RequirementTooltip
                Window/InfoBG/LevelUpParticles1: ParticleSystem
                Window/InfoBG/Mask/Container/Content/UpgradeConfirmationText
                Window/InfoBG/Mask/Container/Content/UpgradeConfirmationText/Text: Text
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpBenefits/XPReward
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpBenefits/HeartIncrease
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpBenefits/XPReward/Text: Text
                Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton/LevelUpBenefits/HeartIncrease/Text: Text",
            ["CatInventoryButton"] = @"
                CatInventoryIcon: Image
                CatPaw
                Particle System: ParticleSystem",
            ["CatInventoryCards"] = @"
                BackgroundOutline: Image
                ReqRoot
                ReqRoot/Content
                ReqRoot/BGArtHolder
                CatPreviewSprite: Image
                Spine GameObject (Cat): SkeletonAnimation
                TraitAndLevelHolder
                TraitAndLevelHolder/TraitBacking: Image
                TraitAndLevelHolder/TraitBacking/Traits/Trait1: Image
                TraitAndLevelHolder/LevelBacking: Image
                TraitAndLevelHolder/LevelBacking/LevelStar/Value: Text
                Name: Text LocalizedText
                Curtain: SkeletonGraphic
                LockedHolder
                LockedHolder/Contents/UnlockedAtText: Text LocalizedText
                Camera: Camera
                RawImage: RawImage
                SoftGuidance
                PromotionGuidance: Image
                AdoptionGuidance: Image
                AdoptText: Text
                BadgeHolder
                ReqRoot/MatchHolder
                ReqRoot/MatchHolder/Match1: Image
                ReqRoot/MatchHolder/Match2: Image
                ReqRoot/MatchHolder/Match3: Image
                .: CustomButton",
            ["CatInventoryContainer"] = @"
                BG/Viewport/Content: GridLayoutGroup
                BG/AmountOfCatsHolder
                BG/AmountOfCatsHolder/AmountOfCatsTotal: Text
                BG/TopOfIphoneX
                BG/Viewport/Content: GridLayoutGroup",
            ["CatLevelUpRequirement"] = @"
                Icon: Image
                Amount: Text
                Name: Text LocalizedText",
            ["CatNameRenderer"] = @"
                FrontText: ShadowedTextMesh MeshRenderer",
            ["CatPinButton"] = @"
                .: SpriteRenderer",
            ["CellBehaviour"] = @"
                CellRenderer: CellRenderer",
            ["CellRenderer"] = @"
                .: SpriteRenderer",
            ["CollectibleBehaviour"] = @"
                CollectibleRenderer: SpriteRenderer CollectibleAnimator
                CollectibleRenderer/AmountText: TextMesh
                CollectibleRenderer/BonusText: TextMesh
                CollectibleRenderer/AmountTextOnImage: TextMesh
                CollectibleRenderer/CollectableFG: SpriteRenderer
                Shadow: SpriteRenderer
                TappedParticles: ParticleSystem ParticleSystemRenderer",
            ["CurrencyTooltip"] = @"
                BG: Image
                Body
                Body/DefaultFormat
                Body/XPFormat
                Body/DefaultFormat/Title: Text LocalizedText
                Body/DefaultFormat/CurrencyIcon: Image
                Body/DefaultFormat/DescriptionRoot
                Body/DefaultFormat/DescriptionRoot/Point1/Text: Text LocalizedText
                Body/DefaultFormat/DescriptionRoot/Point1/BulletPoint: Text
                Body/DefaultFormat/DescriptionRoot/Point2/Text: Text LocalizedText
                Body/DefaultFormat/DescriptionRoot/Point2/BulletPoint: Text
                Body/DefaultFormat/DescriptionRoot/Point3/Text: Text LocalizedText
                Body/DefaultFormat/DescriptionRoot/Point3/BulletPoint: Text
                Body/XPFormat/LevelText: Text LocalizedText
                Body/XPFormat/XPText: Text LocalizedText
                Body/XPFormat/NextLevel: Text LocalizedText
                Body/XPFormat/RewardIcon1
                Body/XPFormat/RewardIcon2
                Body/XPFormat/RewardIcon3
                Body/XPFormat/RewardIcon1/Image: Image
                Body/XPFormat/RewardIcon2/Image: Image
                Body/XPFormat/RewardIcon3/Image: Image
                Body/XPFormat/RewardIcon1/Text: Text LocalizedText
                Body/XPFormat/RewardIcon2/Text: Text LocalizedText
                Body/XPFormat/RewardIcon3/Text: Text LocalizedText",
            ["CustomButton"] = @"
                .: Image",
            ["CustomerAnimator"] = @"
                Spine GameObject (Customer): SkeletonAnimation
                Spine GameObject (Customer)/Base: MeshRenderer
                Spine GameObject (Customer)/R_Arm: MeshRenderer
                Spine GameObject (Customer)/L_Arm: MeshRenderer
                Spine GameObject (Customer)/Back: MeshRenderer",
            ["CustomFitter"] = @"
                .: GridLayoutGroup",
            ["CustomerBehaviour"] = @"
                LevelRenderer: LevelRenderer
                NameRenderer: CustomerNameRenderer
                CustomerSpotlight
                InteractionRadius: CircleCollider2D
                InteractionTimer: CustomerTimer
                NameRenderer/InfoIcon: CustomerBioButton
                CustomerRenderer: CustomerAnimator
                .: NavigationAgent
                Spine GameObject (Effect): TraitMatchEffect SkeletonAnimation
                DebugCross: DebugCross",
            ["CustomerBioPanel"] = @"
                Name: Text
                Ethnicity: Text
                Age: Text
                Occupation: Text
                Paragraph1: Text
                Paragraph2: Text
                Paragraph3: Text
                Paragraph4: Text",
            ["CustomerNameRenderer"] = @"
                .: TextMesh",
            ["CustomerNote"] = @"
                .: RectTransform
                CustomerName: Text
                Amount: Text
                BonusRibbon",
            ["CustomerTimer"] = @"
                TimerText: TextMesh MeshRenderer",
            ["CustomisableEnvironmentObject"] = @"
                .: SpriteRenderer",
            ["CustomisablePreview"] = @"
                .: SpriteRenderer",
            ["DeliveryButton"] = @"
                DeliveryImage: Image
                CatPaw
                Particle System: ParticleSystem",
            ["DeliveryContainer"] = @"
                BGandFraming/Title/TitleText: Text
                HappyHint: HappyHint
                BGandFraming/RackMiddleBar: RectTransform
                BGandFraming/RackBottomBar: Image
                DeliverySlots/SlotHolder: GridLayoutGroup
                DeliverySlots/SlotHolder",
            ["DeliveryContentsInfo"] = @"
                .: RectTransform
                ContainsText: Text
                Padding
                SCReward
                EventCurrencyReward
                ItemsReward
                RarityReward
                SCReward/SCText: Text LocalizedText
                EventCurrencyReward/EventCurrencyText: Text LocalizedText
                ItemsReward/ItemsText: Text LocalizedText
                RarityReward/RarityText: Text LocalizedText",
            ["DeliveryFeedback"] = @"
                Heart: Image
                BasketCard: Image
                BasketCard/Basket: Image
                BasketCard/RarityText: Text LocalizedText
                DustParticles: ParticleSystem
                TitleText: Text",
            ["DeliveryInfoButton"] = @"
                .: CustomButton",
            ["DeliveryRewardCard"] = @"
                RewardIcon: Image
                NumberOfRewardsImage: Image
                NumberOfRewardsImage/NumberOfRewardsInner: Image
                NumberOfRewardsImage/NumberOfRewardsText: Text
                CatLevelImageBG: Image
                CatLevelImageBG/CatLevelImage: Image
                CatLevelImageBG/CatLevelImage/CatLevelText: Text
                CatTraitImageBG
                CatTraitImageBG/CatTraitImage: Image
                BG/Border: Image
                NameImage/NameText: Text LocalizedText
                CardsNeededBGImage: Image
                CardsNeededBarImage: Image
                CardsNeededText: Text
                MultiplierText: Text Outline",
            ["DeliverySlot"] = @"
                DeliveryAvailable
                DeliveryAvailable/DeliveryTimer
                DeliveryAvailable/DeliveryTimer/DeliveryTimer: Text LocalizedText
                DeliveryAvailable/DeliveryRoot
                DeliveryAvailable/DeliveryRoot/DeliveryImage: Image
                DeliveryAvailable/DeliveryRoot/RopeForCard
                DeliveryAvailable/DeliveryRoot/DeliveryInfo
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/BasketDescription: Text LocalizedText
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/Basket: Image
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/OnItsWayText: Text
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/HurryButton
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/HurryButton/Button: DeliverySlotButton
                DeliveryAvailable/DeliveryRoot/DeliveryInfo/HurryButton/CostHC: Text
                DeliveryAvailable/DeliveryRoot/MoreInfo
                DeliveryAvailable/DeliveryRoot/MoreInfo/StartDeliveryButton
                DeliveryAvailable/DeliveryRoot/MoreInfo/StartDeliveryButton/Button: DeliveryStartButton
                DeliveryAvailable/BasketArrived: Image
                DeliveryAvailable/BasketArrived/BasketShakeParticles: ParticleSystem
                DeliveryAvailable/TapToCollect: Text
                DeliveryAvailable/ArrivesIn: Text
                DeliveryAvailable/DeliveryCountingTimer: Text
                DeliveryAvailable/BasketArrived1
                DeliveryAvailable/BasketArrived2
                DeliveryAvailable/TapToConfirm: Text LocalizedText
                DeliveryAvailable/DeliveryRoot/MoreInfo/OpenEarlyDeliveryButton
                DeliveryAvailable/DeliveryRoot/MoreInfo/OpenEarlyDeliveryButton/LayoutHolder/CostHolder/Cost: Text",
            ["DeliveryStartButton"] = @"
                .: CustomButton",
            ["DeviceAccountCard"] = @"
                Name: Text LocalizedText
                Level: Text
                CreatedOn: Text
                UpdatedOn: Text",
            ["DoorAnimator"] = @"
                Door: SpriteRenderer",
            ["DoorBehaviour"] = @"
                DoorRenderer: DoorAnimator",
            ["DoubleRewardEventPanel"] = @"
                Container
                FakeCloseButton: CustomButton
                Container/Title: Text LocalizedText
                Container/Subtitle: Text LocalizedText
                Container/Description: Text LocalizedText
                Container/ImageHolder/CurrencyImage1: Image
                Container/ImageHolder/CurrencyImage2: Image",
            ["DragHint"] = @"
                Hand: SpriteRenderer
                Text: TextMesh",
            ["Drink"] = @"
                .: Image",
            ["EmailInputDialogue"] = @"
                Container/InputField: InputField",
            ["EventRewardsTooltip"] = @"
                BasketView
                ItemView
                BasketView/BasketImage: Image
                BasketView/Contains: Text
                BasketView/Fish/FishValue: Text
                BasketView/Items/ItemsValue: Text
                ItemView/ItemImage: Image
                ItemView/Description: Text",
            ["ExpansionLockBehaviour"] = @"
                LockRenderer: ExpansionLockRenderer",
            ["ExpansionLockRenderer"] = @"
                Canvas: Canvas
                Canvas/LevelText: Text",
            ["FCMShopArea"] = @"
                MemberYES
                MemberNOPE
                MemberYES/ClaimButton: CustomButton
                MemberYES/ClaimButton/Image: Image
                MemberYES/ClaimButton/Cover: Image
                MemberYES/ClaimArea/Rewards/Reward1/Image: Image
                MemberYES/ClaimArea/Rewards/Reward1/Quantity: Text
                MemberYES/ClaimArea/Rewards/Reward2/Image: Image
                MemberYES/ClaimArea/Rewards/Reward2/Quantity: Text
                MemberYES/ClaimArea/Rewards/Reward3/Image: Image
                MemberYES/ClaimArea/Rewards/Reward3/Quantity: Text
                MemberYES/DaysLeft/Text: Text LocalizedText
                MemberYES/DailyRewardStatus: Text LocalizedText
                MemberNOPE/Backing: Image CustomButton
                MemberNOPE/ImagesRoot/CatPortrait: Image
                MemberNOPE/ImagesRoot/CurrencyRoot: RectTransform
                MemberNOPE/FCMLabel/LabelText: Text LocalizedText",
            ["FirstTimePlayingDialogue"] = @"
                Container/TopDescription: Text LocalizedText
                Container/BottomDescription: Text LocalizedText",
            ["FloatyTextBehaviour"] = @"
                .: RectTransform
                Text: Text",
            ["FuristasClubMembershipPanel"] = @"
                Container
                Container/Buttons
                Container/Buttons/BuySubscription: CustomButton
                Container/Buttons/Renew: CustomButton
                Container/InstantCurrencyRoot
                Container/DailyCurrencyRoot
                Container/CatPreview
                Container/OtherPerks
                Container/MembershipPrice
                Container/DaysLeft
                Container/FCMLabel
                Container/Title: Text LocalizedText
                Container/Description: Text LocalizedText
                Container/CatPreview/CatPortrait: Image
                Container/CatPreview/CatNamePlate/Text: Text LocalizedText
                Container/MembershipPrice/Words: Text LocalizedText
                Container/MembershipPrice/Price: Text
                Container/DaysLeft/Words: Text LocalizedText
                Container/DaysLeft/Days: Text
                Container/InstantCurrencyRoot/Icons
                Container/DailyCurrencyRoot/Icons
                Container/InstantCurrencyRoot/Icons/Perk1/Icon: Image
                Container/InstantCurrencyRoot/Icons/Perk1/Value: Text
                Container/InstantCurrencyRoot/Icons/Perk2/Icon: Image
                Container/InstantCurrencyRoot/Icons/Perk2/Value: Text
                Container/InstantCurrencyRoot/Icons/Perk3/Icon: Image
                Container/InstantCurrencyRoot/Icons/Perk3/Value: Text
                Container/DailyCurrencyRoot/Icons/Perk1/Icon: Image
                Container/DailyCurrencyRoot/Icons/Perk1/Value: Text
                Container/DailyCurrencyRoot/Icons/Perk2/Icon: Image
                Container/DailyCurrencyRoot/Icons/Perk2/Value: Text
                Container/DailyCurrencyRoot/Icons/Perk3/Icon: Image
                Container/DailyCurrencyRoot/Icons/Perk3/Value: Text",
            ["FurnitureAnimator"] = @"
                ForegroundRenderer: SpriteRenderer",
            ["FurnitureBehaviour"] = @"
                .: NavigationObstacle SnapToGrid BoxCollider2D
                SelectionSprite: SpriteRenderer
                RemoveSprite: SpriteRenderer
                FurnitureRenderer: FurnitureAnimator",
            ["FurnitureCard"] = @"
                .: RectTransform
                ImageRoot/Portrait: Image
                ImageRoot/Quantity/QuantityBacking: Image
                ImageRoot/Quantity/QuantityText: Text
                ImageRoot/BG/BorderImage: Image
                ImageRoot/CostArea/CostText: Text
                ImageRoot/Title/TitleText: Text LocalizedText
                ImageRoot/LockedHolder/UnlockedLevelText: Text
                ImageRoot/LockImage: Image",
            ["FurnitureInventoryButton"] = @"
                FurnitureIcon: Image",
            ["FurnitureRuleArea"] = @"
                .: DebugRectangle",
            ["FurnitureScrollContainer"] = @"
                ShiftButtonRoot: RectTransform
                RectBody
                RectBody/Tabs: RectTransform
                ShiftButtonRoot/ShiftDownButton: Image
                ShiftButtonRoot/ShiftUpButton: Image
                ShiftButtonRoot/RemoveHintText: Text
                RecycleArea: RecycleArea",
            ["GamePortal"] = @"
                Banner: Image
                Description/Text: Text
                GameTitle: Text LocalizedText
                PlayButton/Button: Button
                PlayButton/Button/Text: Text LocalizedText
                CloseButton: CustomButton",
            ["GlobalInstaller"] = @"
                .: GlobalSettings",
            ["GoalCardBase"] = @"
                RewardIcon: Image
                RewardNumberText: Text
                DescriptionText: Text
                GoalCollectButtonHolder
                GoalCollectButtonHolder/CollectButton: GoalCollectButton
                GoalBarHolder
                GoalBarHolder/AmountCompletedText: Text
                GoalBarHolder/BarFill: Image
                GoalBarHolder/BarFull: Image
                GoalBarHolder/BarGlow: Image
                HelpIcon: GoalHelpButton",
            ["GoalNotificationContainer"] = @"
                BarHolder
                BarHolder/Fill: Image
                BarHolder/Full: Image",
            ["GoalView"] = @"
                AllGoalsCompleteHolder
                AllGoalsCompleteHolder/RewardIcon: Image
                AllGoalsCompleteHolder/DescriptionText: Text
                AllGoalsCompleteHolder/RewardNumberText: Text
                AllGoalsCompleteHolder/GoalBarHolder/BarFill: Image
                AllGoalsCompleteHolder/GoalBarHolder/BarFull: Image
                AllGoalsCompleteHolder/GoalBarHolder/AmountCompletedText: Text
                AllGoalsCompleteHolder/GoalCollectButtonHolder/CollectButton
                AllGoalsCompleteHolder/GoalCollectButtonHolder
                CardHolder
                ResetHolder
                ResetHolder/ResetTextTimer: Text
                TutorialNote: Text",
            ["HairballMGHairball"] = @"
                .: BoxCollider2D Image",
            ["HappyHint"] = @"
                Description: Text LocalizedText",
            ["HeartMeter"] = @"
                Bar/Image: Image
                Bar/Border: Image
                Bar/BarGlow: Image
                HeartValue: Text",
            ["HighlightedReward"] = @"
                RewardImage: Image
                Overlay",
            ["HubContainer"] = @"
                TaskView: GoalView
                NewsView: NewsView
                Tabs/NewsTab: Image
                Tabs/NewsTab/AttentionBadge: Image
                Tabs/GoalTab: Image
                Tabs",
            ["IGEventButton"] = @"
                Badge
                EventTimerLabel: Text
                EventIcon: Image",
            ["IGEventPanel"] = @"
                Content
                Content/Title: Text
                Content/Subtitle: Text
                Content/DescriptionRoot
                Content/DescriptionRoot/DescriptionText: Text
                Content/HighlightedRewards
                Content/ScoreSection
                Content/ScoreSection/Rewards/RewardsTitle: Text
                Content/ScoreSection/Rewards/TimeLeftLabel/TimeLeftValue: Text
                Content/ScoreSection/Rewards/TimeLeft/TimeLeftValue: Text
                Content/ScoreSection/Rewards/TimeLeft/TimerIcon: Image
                Content/ScoreSection/CurrencyCounter/TotalText: Text
                Content/ScoreSection/CurrencyCounter/CurrencyValue: Text
                Content/ScoreSection/GoalProgress/GoalText: Text
                Content/ScoreSection/GoalProgress/CurrencyValue: Text
                Content/RewardsSection
                Content/RewardsSection/RewardList
                Content/RewardsSection/ProgressBar: IGEventProgressBar
                FakeCloseButton: CustomButton
                Content/EventRewardsTooltip: EventRewardsTooltip",
            ["IGEventProgressBar"] = @"
                .: VerticalLayoutGroup
                Milestone: Milestone",
            ["IcecreamGlass"] = @"
                Toppings
                Toppings/ChocTopping: Image
                Toppings/WaferTopping: Image
                Toppings/CherryTopping: Image
                Toppings/CandyTopping: Image",
            ["ImageEbbing"] = @"
                .: Image",
            ["InputBlocker"] = @"
                Panel: Image Button
                Fade: Image
                .: Canvas",
            ["InteractableBehaviour"] = @"
                .: EventTrigger",
            ["InteractiveFurnitureAnimatorBase"] = @"
                FurnitureRenderer/FurnitureSkeleton: SkeletonAnimation",
            ["InteractiveFurnitureBehaviour"] = @"
                .: BoxCollider2D
                FurnitureRenderer/FurnitureSkeleton: SkeletonAnimation",
            ["KittenBehaviour"] = @"
                .: NavigationAgent CircleCollider2D
                KittenRenderer: KittenAnimator",
            ["KittenBoxBehaviour"] = @"
                KittenBoxRenderer: KittenBoxAnimator",
            ["KittenEventActivateButton"] = @"
                SparkleStars",
            ["KittenEventContainer"] = @"
                KittenEventHUD
                KittenEventHUD/KittenEventBarHolder: AnimatedProgressBar
                KittenEventHUD/KittenEventButton: Image",
            ["LevelRenderer"] = @"
                LevelText: TextMesh",
            ["LevelUpModalPanel"] = @"
                Container
                Container/Level: Text LocalizedText
                Container/Boxes/Box/ItemName: Text
                Container/Boxes/Box/ItemImage: Image
                Container/Boxes/Box2/ItemName: Text
                Container/Boxes/Box2/ItemImage: Image
                Container/Boxes/Box3/ItemName: Text
                Container/Boxes/Box3/ItemImage: Image
                Pole
                Container/Glow1: Image
                Container/Glow2: Image
                Container/Glow3: Image
                Container/Glow4: Image
                Container/Glow5: Image
                Container/Glow6: Image
                Container/Glow7: Image
                Container/Glow8: Image
                Container/Glow9: Image
                Container/Glow10: Image
                Container/Glow11: Image
                Container/Glow12: Image
                Container/Glow13: Image
                Container/Glow14: Image",
            ["LoadingBar"] = @"
                FillBar: Image
                FileStatus: Text",
            ["LoadingScreenUI"] = @"
                FadableParent
                LoadingPaws: LoadingPaws
                FadableParent/UserID: Text
                FadableParent/Title: Image",
            ["LoginUI"] = @"
                NewGameButton: Button
                LoginButton: Button
                FacebookButton: Button
                RecoverButton: Button
                BackButton: Button
                HelpButton: Button StandaloneHelpButton
                IDText: Text
                LoadingBar: LoadingBar
                TroubleText: LocalizedText
                HelpButton/HelpText: LocalizedText
                LoadingGameText: LocalizedText
                NewGameButton/Text: LocalizedText
                LoginButton/Text: LocalizedText
                RecoverButton/Text: LocalizedText
                FacebookButton/Text: LocalizedText
                BackButton/Text: LocalizedText
                ModalLoginErrorDialoguePanel: ModalDialogueLoginScreen
                GDPRPrivacyPanel: ModalDialogueGDPR
                DeviceAccounts
                Logo: Image",
            ["MGCompartment"] = @"
                Lid: Image
                WinningsIcon: Image",
            ["MGOrder"] = @"
                .: BoxCollider2D
                Contents2x2
                Contents2x1
                Contents2x2/Ingredient: Image
                Contents2x2/Ingredient/Tick: Image",
            ["MenuPanel"] = @"
                DeliveryButton: DeliveryButton
                ShopButton: ShopButton",
            ["Milestone"] = @"
                .: LayoutElement
                Sliver: RectTransform
                Sliver/Fill: Image
                Sliver/Backing: Image
                RewardImage: RectTransform
                RewardImage/ImageFront: Image
                RewardImage/ImageBacking: Image CustomButton
                RewardImage/Highlight: Image",
            ["MinigameBase"] = @"
                Window",
            ["MinigameBrushCat"] = @"
                DummyCat: SkeletonAnimation
                Window/CleanlinessSlider: Slider
                Window/Cat: MinigameBrushCatMGCat",
            ["MinigameBrushCatMGCat"] = @"
                .: BoxCollider2D",
            ["MinigameContainer"] = @"
                Mask/Image: Image
                SuccessText: Text LocalizedText
                ParticleEffect1: ParticleSystem
                ParticleEffect2: ParticleSystem
                SoftGuidanceText: Text LocalizedText
                TitleText/Text: Text
                ProgressCircleFillBacking: Image
                ProgressCircleFill: Image
                ProgressCircleFillGlowEdges: Image
                ProgressCircleFillGlow: Image
                InputBlocker: Image
                VideoMinigameExtraUI/VideoButtonHolder/VideoButtonText: Text
                VideoMinigameExtraUI/VideoButtonHolder/VideoAndPlayImage/Image: Image
                VideoMinigameExtraUI/VideoButtonHolder/VideoAndPlayImage/Text: Text
                VideoMinigameExtraUI/ContinueButtonHolder: CustomButton
                VideoMinigameExtraUI/VideoButtonHolder: CustomButton
                VideoMinigameExtraUI/Rewards
                Mask
                TitleText
                VideoMinigameExtraUI
                VideoMinigameExtraUI/VideoButtonHolder
                VideoMinigameExtraUI/Rewards/Reward0/Icon: Image
                VideoMinigameExtraUI/Rewards/Reward0/BG: Image
                VideoMinigameExtraUI/Rewards/Reward0/RewardAmount: Text
                VideoMinigameExtraUI/Rewards/Reward1/Icon: Image
                VideoMinigameExtraUI/Rewards/Reward1/BG: Image
                VideoMinigameExtraUI/Rewards/Reward1/RewardAmount: Text
                VideoMinigameExtraUI/Rewards/Reward2/Icon: Image
                VideoMinigameExtraUI/Rewards/Reward2/BG: Image
                VideoMinigameExtraUI/Rewards/Reward2/RewardAmount: Text
                VideoMinigameExtraUI/Rewards/Reward3/Icon: Image
                VideoMinigameExtraUI/Rewards/Reward3/BG: Image
                VideoMinigameExtraUI/Rewards/Reward3/RewardAmount: Text",
            ["MinigameGiveCatTreat"] = @"
                MainContainer
                MainContainer/CatContainer
                MainContainer/TreatContainer: RectTransform
                MainContainer/CatContainer/Cat1: RawImage BoxCollider2D
                MainContainer/CatContainer/Cat2: RawImage BoxCollider2D
                MainContainer/CatContainer/Cat3: RawImage BoxCollider2D
                MainContainer/TreatContainer/TreatBox: Image TreatMGTreatBox BoxCollider2D
                MainContainer/DraggableTreat: Image TreatMGDraggableTreat BoxCollider2D",
            ["MinigameCleanHairball"] = @"
                Window/CleanSlider: Slider
                Window/Hairball: HairballMGHairball",
            ["MinigameCleanPawPrints"] = @"
                Window/PawPrints/Paw1: Image
                Window/PawPrints/Paw2: Image
                Window/PawPrints/Paw3: Image
                Window/ScrubArea: PawPrintsMGPaws BoxCollider2D
                Window/ScrubParticles: ParticleSystem",
            ["MinigameInitiator"] = @"
                MinigameInitiatorRenderer: SpriteRenderer",
            ["MinigameMakeCoffee"] = @"
                Window/Table/Drink: Image Drink BoxCollider2D
                Window/Table/WrongFeedback: Image
                Window/Table/IngredientFeedback: ParticleSystem
                Window/MakeCoffeeMGArrow/Image: Image
                Window/RawImage: RawImage
                Window/Order: CoffeeMGOrder
                Window/Ingredients/Coffee: Image ServeCustomerMGDraggable
                Window/Ingredients/Milk: Image ServeCustomerMGDraggable
                Window/Ingredients/Sugar: Image ServeCustomerMGDraggable
                Window/Ingredients/Tea: Image ServeCustomerMGDraggable
                DummyCustomer: SkeletonAnimation
                Cam: Camera",
            ["MinigameMakeSalad"] = @"
                Window/Table/SaladBowl: Image SaladBowl BoxCollider2D
                Window/Table/WrongFeedback: Image
                Window/Table/IngredientFeedback: ParticleSystem
                Window/MakeSaladMGArrow/Image: Image
                Window/RawImage: RawImage
                Window/Order: SaladMGOrder
                Window/Ingredients/Vinaigrette: Image ServeCustomerMGDraggable
                Window/Ingredients/Capsicum: Image ServeCustomerMGDraggable
                Window/Ingredients/Egg: Image ServeCustomerMGDraggable
                Window/Ingredients/Tomatoes: Image ServeCustomerMGDraggable
                DummyCustomer: SkeletonAnimation
                Cam: Camera",
            ["MinigameMakeSmoothie"] = @"
                Window/Table/Blender: Image Blender BoxCollider2D
                Window/Table/WrongFeedback: Image
                Window/Table/IngredientFeedback: ParticleSystem
                Window/MakeSmoothieMGArrow/Image: Image
                Window/RawImage: RawImage
                Window/Order: SmoothieMGOrder
                Window/Ingredients/SpinachAvo: Image ServeCustomerMGDraggable
                Window/Ingredients/PineMango: Image ServeCustomerMGDraggable
                Window/Ingredients/KiwiApple: Image ServeCustomerMGDraggable
                Window/Ingredients/BananaBerry: Image ServeCustomerMGDraggable
                DummyCustomer: SkeletonAnimation
                Cam: Camera",
            ["MinigameMakeSundae"] = @"
                Window/Table/Sundae: Image IcecreamGlass BoxCollider2D
                Window/Table/WrongFeedback: Image
                Window/Table/IngredientFeedback: ParticleSystem
                Window/MakeSundaeMGArrow/Image: Image
                Window/RawImage: RawImage
                Window/Order: SundaeMGOrder
                Window/Ingredients/ChocSauce: Image ServeCustomerMGDraggable
                Window/Ingredients/Wafers: Image ServeCustomerMGDraggable
                Window/Ingredients/Cherries: Image ServeCustomerMGDraggable
                Window/Ingredients/Candy: Image ServeCustomerMGDraggable
                DummyCustomer: SkeletonAnimation
                Cam: Camera",
            ["MinigameMakeWaffles"] = @"
                Window/Table/Plate: Image WafflePlate BoxCollider2D
                Window/Table/WrongFeedback: Image
                Window/Table/IngredientFeedback: ParticleSystem
                Window/MakeWafflesMGArrow/Image: Image
                Window/RawImage: RawImage
                Window/Order: WaffleMGOrder
                Window/Ingredients/Syrup: Image ServeCustomerMGDraggable
                Window/Ingredients/Banana: Image ServeCustomerMGDraggable
                Window/Ingredients/Berry: Image ServeCustomerMGDraggable
                Window/Ingredients/Cream: Image ServeCustomerMGDraggable
                DummyCustomer: SkeletonAnimation
                Cam: Camera",
            ["MinigameOpenCompartments"] = @"
                ChestHolder/Lid
                ChestHolder/DustParticles: ParticleSystem
                Compartments/Compartment0: MGCompartment BoxCollider2D
                Compartments/Compartment1: MGCompartment BoxCollider2D
                Compartments/Compartment2: MGCompartment BoxCollider2D
                Compartments/Compartment3: MGCompartment BoxCollider2D",
            ["ModalDialogueGDPR"] = @"
                Submit: Button
                Submit/Text: Text
                Privacy: Button
                Privacy/Text: Text
                Title: Text
                Description: Text
                Toggle/Label: Text",
            ["ModalDialogueLoginScreen"] = @"
                ErrorBackground: Image
                ModalBackground: Image
                Title: Text
                Description: Text
                AcceptButton: Button
                CancelButton: Button",
            ["ModalDialoguePanel"] = @"
                Title: Text
                Description: Text LocalizedText
                Description2: Text
                DismissButton: CustomButton
                DenyButton: CustomButton",
            ["ModalGoalHelpPanel"] = @"
                Container
                Container/Description: Text LocalizedText
                Container/HelpTile1/HelpImage: Image
                Container/HelpTile1/HelpText: Text LocalizedText
                Container/HelpTile2/HelpImage: Image
                Container/HelpTile2/HelpText: Text LocalizedText
                Container/HelpTile3/HelpImage: Image
                Container/HelpTile3/HelpText: Text LocalizedText
                Container/HelpTile4/HelpImage: Image
                Container/HelpTile4/HelpText: Text LocalizedText
                Container/FakeCloseButton: CustomButton",
            ["NewsItem"] = @"
                StoryTitle: Text
                StoryDate: Text
                StoryImage: Image
                StoryBody: Text
                Button: CustomButton
                Button/Text: Text",
            ["NewsView"] = @"
                NewsViewport
                NewsViewport/ScrollableContent
                NewsViewport/ScrollableContent/Content
                NewsViewport/StoryTracker: StoryTracker",
            ["PackContentItemUI"] = @"
                .: RectTransform
                QuantityText: Text LocalizedText
                Image: Image",
            ["PartController"] = @"
                L_Arrow: ChangePartButton
                R_Arrow: ChangePartButton
                HideButton: Button Image
                PartValue: Text",
            ["PersonalityTooltip"] = @"
                Content
                Content/Title: Text
                Content/Description: Text LocalizedText",
            ["PriceTag"] = @"
                TagStringRenderer: StringRenderer
                PriceTagRenderer: PriceTagRenderer",
            ["PriceTagRenderer"] = @"
                Canvas/PriceText: Text",
            ["PurchaseItem"] = @"
                .: RectTransform
                Image: Image
                Quantity: Text
                CloudPuffParticleSystem: ParticleSystem",
            ["PurchasedShopPack"] = @"
                .: RectTransform
                Image: Image",
            ["RatePromptDialog"] = @"
                Container/Image: Image",
            ["RecycleArea"] = @"
                .: BoxCollider2D
                RecycleIcon: Image",
            ["RendererBase"] = @"
                .: SpriteRenderer",
            ["RequirementTooltip"] = @"
                Content
                Content/Title: Text LocalizedText
                Content/Description: Text LocalizedText",
            ["RewardHeartsRenderer"] = @"
                PinkHeart: SpriteRenderer
                OrangeHeart: SpriteRenderer
                PinkHeart/BaseHeartQuantity: TextMesh MeshRenderer
                OrangeHeart/BonusHeartQuantity: TextMesh MeshRenderer
                InteractionTimeText: TextMesh",
            ["RewardItem"] = @"
                .: LayoutElement
                RewardDescription: Text
                BG: Image
                ClaimButton
                ClaimButton/ButtonBacking: CustomButton
                ClaimButton/ButtonText: Text",
            ["SaladBowl"] = @"
                Toppings
                Toppings/SaladCapsicum: Image
                Toppings/SaladEggs: Image
                Toppings/SaladTomatoes: Image
                Toppings/SaladDressing: Image",
            ["ScrollRectContainer"] = @"
                StatusText: Text
                View/Contents: ScrollRectContents",
            ["ServeCustomerMGDraggable"] = @"
                .: BoxCollider2D",
            ["SettingsContainer"] = @"
                Window/ScrollView/Viewport/Content
                Window
                Window/ScrollView/Viewport/Content/AccountDataSettings
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings
                Window/ScrollView/Viewport/Content/NotificationSettings
                Window/ScrollView/Viewport/Content/TermsOfService
                Window/ScrollView/Viewport/Content/AccountDataSettings/UserIDText: Text
                Window/ScrollView/Viewport/Content/AccountDataSettings/NameText: Text LocalizedText
                Window/ScrollView/Viewport/Content/AccountDataSettings/LevelText: Text
                Window/ScrollView/Viewport/Content/AccountDataSettings/StartedText: Text
                Window/ScrollView/Viewport/Content/AccountDataSettings/UpdatedText: Text
                Window/ScrollView/Viewport/Content/AccountDataSettings/LogoutButton/LogoutImage: CustomButton LogoutButton
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Community/Help: Button
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Community/Facebook: CustomButton
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Community/Twitter: CustomButton
                Window/ScrollView/Viewport/Content/AccountDataSettings/RegisterButton
                Window/ScrollView/Viewport/Content/TermsOfService/ButtonHolder/TermsOfService: CustomButton
                Window/ScrollView/Viewport/Content/TermsOfService/ButtonHolder/PrivacyPolicy: CustomButton
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Sound/MusicSlider: Slider
                Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Sound/SFXSlider: Slider
                Window/ScrollView/Viewport/Content/NotificationSettings/CustomersDoneToggle: Toggle
                Window/ScrollView/Viewport/Content/NotificationSettings/DeliveryReadyToggle: Toggle
                Window/ScrollView/Viewport/Content/NotificationSettings/BonusChestReadyToggle: Toggle
                Window/ScrollView/Viewport/Content/TermsOfService/HighGraphicsModeToggle: Toggle
                Window/FakeCloseButton: CustomButton
                Window/ScrollView/Viewport/Content/DevMenuArea1
                Window/ScrollView/Viewport/Content/DevMenuArea2
                Window/ScrollView/Viewport/Content/DevMenuArea3",
            ["ShadowBehaviour"] = @"
                ShadowRenderer: ShadowRenderer",
            ["ShadowedTextMesh"] = @"
                .: TextMesh MeshRenderer",
            ["ShadowRenderer"] = @"
                .: SpriteRenderer",
            ["Shelf"] = @"
                Content",
            ["ShelfGame"] = @"
                .: RectTransform
                Image: Image
                Tag
                Tag/TextOnly/Text: Text
                Tag/CurrencyAndText
                Tag/CurrencyAndText/Layout: ManualContentFitter
                Tag/CurrencyAndText/Layout/Image: Image
                Tag/CurrencyAndText/Layout/AmountText: Text
                Tag/TextOnly",
            ["ShopButton"] = @"
                ShopIcon: Image
                CatPaw
                DustCloud: ParticleSystem",
            ["ShopCard"] = @"
                .: RectTransform
                Title: Text LocalizedText
                Image: Image
                ImageAndQuantity: RectTransform
                PriceText: Text ManualContentFitter LocalizedText
                PriceCurrencyImage: Image
                QuantityText: Text
                NormalBackground: Image CustomButton
                WideBackground: Image
                SpecialBackground: Image CustomButton
                Price: ManualContentFitter
                PriceText: ManualContentFitter
                DiscountBadge
                DiscountBadge/DiscountBacking: Image
                DiscountBadge/FCMLabel: Text",
            ["ShopCardComplex"] = @"
                .: RectTransform
                Card/Contents: ManualContentFitter
                Card/Timer/CountdownText: Text
                Card/LimitedOffer: RectTransform
                Card/Timer/ExpiresIn: Text",
            ["ShopCardInformationCard"] = @"
                SizeAndScale: RectTransform
                Title: Text LocalizedText
                Description: Text LocalizedText
                Background: Image
                PriceText: Text LocalizedText
                QuantityText: Text
                CurrencyImage: Image
                CurrentPossession
                CurrentPossessionText: Text
                CurrentPossessionQuantityBackground: Image
                CurrentPossessionQuantity: Text
                BuyButton: Button Image
                BuyButton: Image
                BuyText: Text
                FloatyTextSpawnPosition: RectTransform
                ItemImage: Image
                ImageAndQuantity: RectTransform
                ItemImageMiddle: RectTransform
                PopParticleSystem: ParticleSystem
                SizeAndScale/FauxCloseButton: CustomButton",
            ["ShopRow"] = @"
                .: RectTransform
                Title: RectTransform
                Title/TitleText: Text LocalizedText
                Countdown: RectTransform
                Countdown/CountdownText: Text",
            ["ShopUI"] = @"
                .: ScrollRect
                Viewport/Content: StackedRowsLayout
                Viewport/Content/TilingBackground: Image
                ResetTextTimer: Text",
            ["SideButtonsPanel"] = @"
                SettingsButtonRoot/Button
                SnapshotModeButtonRoot/Button: SnapshotModeButton CustomButton
                InGameEventButtonRoot/Button: IGEventButton CustomButton
                SmallCameraButtonRoot/Button
                SmallCameraButtonRoot/Button/Icon: Image
                MediumCameraButtonRoot/Button
                MediumCameraButtonRoot/Button/Icon: Image
                LargeCameraButtonRoot/Button
                LargeCameraButtonRoot/Button/Icon: Image",
            ["SnapshotModeButton"] = @"
                Badge: RectTransform
                SnapshotIcon: Image",
            ["SnapshotShareDialogue"] = @"
                Container/Photo: LayoutElement
                Container/Photo/PhotoImage: Image
                Container/ShareTo: Text
                Container/ButtonGroup
                Container/ButtonGroup/TwitterButton/ButtonText: Text
                Container/ButtonGroup/FacebookButton/ButtonText: Text
                Container/ButtonGroup/TwitterButton/IncentiveBadge/AmountText: Text",
            ["SnapshotWidget"] = @"
                Mask
                Corners
                Guidance",
            ["SoftGuidance"] = @"
                TargetGuidance: SoftGuidanceHint Image
                CatInventoryGuidance: SoftGuidanceHint Image
                DeliveryGuidance: SoftGuidanceHint Image
                CloseGuidance: SoftGuidanceHint Image",
            ["SoftGuidanceHint"] = @"
                .: Image",
            ["StatusPanel"] = @"
                HC
                SC
                Hearts
                Tokens
                XP: AnimatedProgressBar
                HC/HCText: Text
                SC/SCText: Text
                Hearts/HeartsText: Text
                Tokens/TokensText: Text
                LevelIcon/LevelText: Text
                XP/XPText: Text
                HC/HCImage: Image
                HC/HCCurrencyBacking: Image
                SC/SCImage: Image
                SC/SCCurrencyBacking: Image
                Hearts/HeartsImage: Image
                Hearts/HeartsCurrencyBacking: Image
                Tokens/TokensImage: Image
                Tokens/TokensBacking: Image
                XP/XPBarBG: Image",
            ["StoryTracker"] = @"
                Dot: Image",
            ["StringRenderer"] = @"
                Line: LineRenderer",
            ["ThoughtBubble"] = @"
                ThoughtBubbleRenderer/DefaultView/AttentionIcon: SpriteRenderer
                ThoughtBubbleRenderer/DefaultView/TraitMatchIcon: SpriteRenderer",
            ["ThoughtBubbleAnimator"] = @"
                Spine: SkeletonAnimation",
            ["ThoughtBubbleBase"] = @"
                ThoughtBubbleRenderer: SpriteRenderer
                ThoughtBubbleRenderer/Trails
                ThoughtBubbleRenderer/Trails/Trail1: SpriteRenderer
                ThoughtBubbleRenderer/Trails/Trail2: SpriteRenderer",
            ["ToDoButton"] = @"
                ToDoIcon: Image
                CatPaw
                Particle System: ParticleSystem",
            ["TraitMatchEffect"] = @"
                .: SkeletonAnimation",
            ["TreatMGDraggableTreat"] = @"
                .: Image",
            ["TutorialUIContainer"] = @"
                Card
                Card/Description: Text LocalizedText
                Card/BarHolder
                Card/BarHolder/Fill: Image
                Card/BarHolder/Full: Image
                Card/BarHolder/BarText: Text
                Card/RewardHolder/RewardNumber: Text
                Card/RewardHolder/RewardIcon: Image
                Card/HelpIcon: GoalHelpButton
                Card/HelpIcon/TutorialHint: SoftGuidanceHint",
            ["UIUncoverMask"] = @"
                .: Mask",
            ["VIPThoughtBubble"] = @"
                ThoughtBubbleRenderer: SpriteRenderer
                ThoughtBubbleRenderer/VIPView
                ThoughtBubbleRenderer/AttentionIcon: SpriteRenderer",
            ["VIPTraitUnlockFeedback"] = @"
                SuccessText: Text Outline",
            ["WafflePlate"] = @"
                Toppings
                Toppings/WaffleSyrup: Image
                Toppings/WaffleBanana: Image
                Toppings/WaffleBerries: Image
                Toppings/WaffleCream: Image",
            ["WorldBoundaryBehaviour"] = @"
                LockBehaviour: ExpansionLockBehaviour",
        };
    }
}
