using System.Collections.Generic;
using System.Linq;
using CatCafe.Behaviours;
using CatCafe.CameraControl;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.CustomScrollRect;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// World and furniture: decorate mode, placing owned furniture, buying furniture with tokens, moving or storing
    /// furniture, recycling furniture for tokens, changing the wall or floor, expansion areas on level-up,
    /// camera pan, back button, close-all and interactive furniture.
    /// </summary>
    public class FurnitureTests : IClassFixture<Cafe>
    {
        internal const string FurnitureButton = "MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/FurnitureInventoryButton";
        const string NotificationDialogue = "Canvas/ModalDialogueContainer/ModalNotificationDialoguePanel";

        readonly Cafe cafe;
        readonly List<TransactionInstance> made;

        public FurnitureTests(Cafe cafe)
        {
            this.cafe = cafe;
            made = cafe.Made;
            made.Clear();
        }

        [Fact]
        public void FurnitureButtonTogglesDecorateModeWithACardPerStoredItem()
        {
            FurnitureManager furniture = cafe.Get<FurnitureManager>();
            EnterDecorateMode();

            Assert.True(furniture.IsFurnitureModeActive());
            Assert.True(cafe.Get<FurnitureScrollViewController>().IsShowing);
            // A card for every stored item but the wall and floor that the café already shows.
            WorldManager world = cafe.Get<WorldManager>();
            string[] shown = { world.GetCustomisationID(FurnitureType.WorldWall), world.GetCustomisationID(FurnitureType.WorldFloor) };
            Assert.Equal(furniture.GetValidFurnitureForCustomisation().Select(s => s.ItemID).Except(shown).OrderBy(id => id),
                Object.FindObjectsOfType<FurnitureCard>().Select(c => c.ItemInstance.ItemID).OrderBy(id => id));
            // The card row swiped far stops a short way past its start, with cards in view, and springs back.
            const string row = "FurnitureCanvas/FurnitureScrollRectContainer/View/Contents";
            cafe.Run("drag " + row + "/FurnitureCard[3] +700,+0", "frames 60");
            Assert.Equal(0f, EngineHost.FindPath(row).transform.localPosition.x, 1);
            Assert.True(cafe.Get<PersistenceManager>().DataValid);
            // A placed painting tapped is picked and shows the wall's grid; leaving decorate mode hides it.
            FurnitureInstance piece = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.IsPlaced && ((CatCafe.Data.FurnitureItemData)f.Data).FurnitureType == FurnitureType.Wall);
            cafe.Tap(piece.Behaviour);
            Assert.NotEmpty(Object.FindObjectsOfType<CellBehaviour>());

            cafe.Run("tap " + FurnitureButton, "frames 30");
            Assert.False(furniture.IsFurnitureModeActive());
            Assert.False(cafe.Get<FurnitureScrollViewController>().IsShowing);
            Assert.Empty(Object.FindObjectsOfType<CellBehaviour>());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DraggingAStoredCardPlacesTheFurnitureWhereItIsDropped()
        {
            WorldManager world = cafe.Get<WorldManager>();
            FurnitureStorageInstance stored = world.GetFurnitureStorageForData(cafe.Get<DataManager>().FurnitureDB.GetByID("FURN_004"));
            stored.Quantity = 1;
            EnterDecorateMode();

            // Pulled up out of its row onto an empty spot of the floor.
            Vector2 spot = Above(Card("FURN_004"), 1.5f);
            cafe.Drag(Card("FURN_004"), Point(spot));

            FurnitureInstance placed = world.WorldInstance.FurnitureInstanceDB.Items.Last();
            Assert.Equal("FURN_004", placed.ItemID);
            Assert.True(placed.IsPlaced);
            Assert.True(Vector2.Distance(placed.Behaviour.transform.position, spot) < 0.6f);
            Assert.Equal(0, stored.Quantity);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void BuyingFurnitureAsksToConfirmAndSpendsTokensOrOffersMoreTokens()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            WorldManager world = cafe.Get<WorldManager>();
            inventory.ModifyCurrency(Currency.Tokens, 15 - inventory.GetCurrency(Currency.Tokens));
            int count = world.WorldInstance.FurnitureInstanceDB.Items.Count;
            EnterDecorateMode();
            made.Clear();

            // The chair costs 20 tokens: with 15 the drop offers more tokens and the preview goes.
            Vector2 spot = Above(Card("FURN_002"), -0.5f);
            cafe.Drag(Card("FURN_002"), Point(spot));
            cafe.Run("frames 10");
            Assert.True(EngineHost.FindPath("Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel").activeInHierarchy);
            Assert.DoesNotContain(made, t => t.Currency == Currency.Tokens);
            Assert.Equal(count, world.WorldInstance.FurnitureInstanceDB.Items.Count);
            cafe.Run("tap Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel/DenyButton", "frames 30");

            // With 25 the drop asks to confirm; accepting buys it where it stands.
            inventory.ModifyCurrency(Currency.Tokens, 10);
            made.Clear();
            cafe.Drag(Card("FURN_002"), Point(spot));
            cafe.Run("frames 10", "tap " + NotificationDialogue + "/DismissButton", "frames 30");
            Assert.Contains(made, t => t.Currency == Currency.Tokens && t.Delta == -20);
            Assert.Equal(count + 1, world.WorldInstance.FurnitureInstanceDB.Items.Count);
            Assert.Equal("FURN_002", world.WorldInstance.FurnitureInstanceDB.Items.Last().ItemID);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void PlacedFurnitureMovesAndGoesBackToStorageFromTheBottomOfTheScreen()
        {
            WorldManager world = cafe.Get<WorldManager>();
            FurnitureInstance plant = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_010");
            FurnitureStorageInstance stored = world.GetFurnitureStorageForData((CatCafe.Data.FurnitureItemData)plant.Data);
            int quantity = stored.Quantity;
            EnterDecorateMode();

            // Selected with a tap, then dragged to a free spot.
            Vector2 place = DragPlaced(plant, new Vector2(2.5f, -1.5f));
            Assert.True(Vector2.Distance(place, new Vector2(2.5f, -1.5f)) < 0.6f);
            Assert.True(plant.IsPlaced);

            // Dropped on the bottom edge it goes back into storage.
            cafe.Drag(plant.Behaviour, Point(new Vector2(place.x, -4.9f)));
            cafe.Run("frames 5");
            Assert.DoesNotContain(plant, world.WorldInstance.FurnitureInstanceDB.Items);
            Assert.Equal(quantity + 1, stored.Quantity);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void FurnitureDroppedOnTheRecycleAreaIsSoldForHalfItsCost()
        {
            WorldManager world = cafe.Get<WorldManager>();
            FurnitureInstance rug = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_008");
            EnterDecorateMode();

            // Picked with a tap, dragged and let go over the recycle area; the sale is confirmed.
            cafe.Tap(rug.Behaviour);
            cafe.Drag(rug.Behaviour, Object.FindObjectOfType<RecycleArea>());
            cafe.Run("frames 10", "tap " + NotificationDialogue + "/DismissButton", "frames 30");

            Assert.DoesNotContain(rug, world.WorldInstance.FurnitureInstanceDB.Items);
            Assert.Contains(made, t => t.Currency == Currency.Tokens && t.Delta == 25 / 2);    // the rug costs 25
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ANewFloorIsPreviewedThenBoughtWithTokensAndLaid()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            WorldManager world = cafe.Get<WorldManager>();
            cafe.ReachLevel(2);
            inventory.ModifyCurrency(Currency.Tokens, 100);
            EnterDecorateMode();
            made.Clear();

            // The tiled floor (60 tokens, from level 2) is previewed while dragged, then bought on the drop.
            cafe.Drag(Card("FURN_021"), Point(Above(Card("FURN_021"), -1f)));
            cafe.Run("frames 10");
            Assert.Equal("FURN_021", Object.FindObjectsOfType<CatCafe.Behaviours.Environment.CustomisableEnvironmentObject>()
                .First(o => o.FurnitureType == FurnitureType.WorldFloor).GetComponent<SpriteRenderer>().sprite.name);
            cafe.Run("tap " + NotificationDialogue + "/DismissButton", "frames 30");

            Assert.Equal("FURN_021", world.GetCustomisationID(FurnitureType.WorldFloor));
            Assert.Contains(made, t => t.Currency == Currency.Tokens && t.Delta == -60);
            Assert.Equal(1, world.GetFurnitureStorageForData(cafe.Get<DataManager>().FurnitureDB.GetByID("FURN_021")).Quantity);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ReachingLevel4UnlocksTheSecondAreaOfTheCafe()
        {
            const string lockSign = "GameEntitiesRoot/WorldBoundary/LockBehaviour/LockRenderer/Canvas/LevelText";
            ExpansionManager expansions = cafe.Get<ExpansionManager>();
            ExpansionDefinitions areas = cafe.Get<ExpansionDefinitions>();
            Transform edge = EngineHost.FindPath("GameEntitiesRoot/WorldBoundary").transform;
            Assert.True(cafe.Get<InventoryManager>().GetPlayerLevel() < 4);
            Assert.False(expansions.UnlockedAreaContains(new Vector2(9f, 0f)));
            // The lock sign stands at the unlocked floor's right-hand edge, on the area that it names.
            Assert.Contains("\"Unlocks at level 4\"", cafe.Run("dump " + lockSign));
            Assert.True(areas.GetExpansionAreaRectForID("EXPANSION_2").Contains(edge.position));

            cafe.ReachLevel(4);

            Assert.True(expansions.UnlockedAreaContains(new Vector2(9f, 0f)));
            Assert.Equal(12.4f, ((RectTransform)cafe.Get<WorldBounds>().transform).rect.width, 3);
            Assert.Equal(8, expansions.GetNextUnlockLevel());
            // The lock sign stands past the new right-hand edge, on the area of the next level.
            Assert.Contains("\"Unlocks at level 8\"", cafe.Run("dump " + lockSign));
            Assert.False(expansions.UnlockedAreaContains(edge.position));
            Assert.True(areas.GetExpansionAreaRectForID("EXPANSION_3").Contains(edge.position));

            // The camera pans to the new area, where decorate mode opens with its cards in view and a card pulled up lands on
            // the new floor where it is dropped.
            cafe.Drag(Object.FindObjectOfType<CameraPanner>(), "+-3000,+0");
            cafe.Run("frames 60");
            Assert.True(Camera.main.transform.position.x > 6f);
            WorldManager world = cafe.Get<WorldManager>();
            world.GetFurnitureStorageForData(cafe.Get<DataManager>().FurnitureDB.GetByID("FURN_004")).Quantity = 1;
            EnterDecorateMode();
            Assert.InRange(Camera.main.WorldToViewportPoint(Card("FURN_004").transform.position).x, 0f, 1f);
            cafe.Drag(Card("FURN_004"), Point(new Vector2(8f, 1.5f)));
            FurnitureInstance placed = world.WorldInstance.FurnitureInstanceDB.Items.Last();
            Assert.Equal("FURN_004", placed.ItemID);
            Assert.True(Vector2.Distance(placed.Behaviour.transform.position, new Vector2(8f, 1.5f)) < 0.6f);
            cafe.Run("tap " + FurnitureButton, "frames 30");
            cafe.Drag(Object.FindObjectOfType<CameraPanner>(), "+3000,+0");
            cafe.Run("frames 60");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TheCameraPansTheBackKeyClosesTheMenuAndATapOutsideClosesTheWindows()
        {
            // A drag across the empty café moves the camera the other way.
            Transform camera = Camera.main.transform;
            float x = camera.position.x;
            cafe.Drag(Object.FindObjectOfType<CameraPanner>(), "+-200,+0");
            cafe.Run("frames 60");
            Assert.True(camera.position.x > x + 0.5f);

            // The back key closes the open menu.
            cafe.Run("tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton", "frames 30");
            Assert.True(cafe.Get<CatInventoryController>().IsShowing);
            cafe.Run("key Escape", "frames 30");
            Assert.False(cafe.Get<CatInventoryController>().IsShowing);

            // A tap on a waiting customer opens the cat list over a close-all layer; a tap on that layer closes the list.
            cafe.Tap(WaitingCustomer());
            cafe.Run("frames 30");
            Assert.True(cafe.Get<CatScrollViewController>().IsShowing);
            cafe.Run("tap Canvas/CloseAllWindowsContainer/CloseAllWindowsButton", "frames 30");
            Assert.False(cafe.Get<CatScrollViewController>().IsShowing);
            Assert.False(EngineHost.FindPath("Canvas/CloseAllWindowsContainer").activeSelf);

            // A menu that the customer's tap closed stays closed at the back key.
            cafe.Run("tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/DeliveryButton", "frames 30");
            Assert.True(cafe.Get<DeliveryController>().IsShowing);
            cafe.Tap(WaitingCustomer());
            cafe.Run("frames 30", "tap Canvas/CloseAllWindowsContainer/CloseAllWindowsButton", "frames 30", "key Escape", "frames 30");
            Assert.False(cafe.Get<DeliveryController>().IsShowing);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void InteractiveFurnitureShowsItsPlainSpriteWhileDragged()
        {
            cafe.Get<FurnitureManager>().GiveFurniture("FURN_123");
            EnterDecorateMode();
            Vector2 spot = Above(Card("FURN_123"), 2f);
            cafe.Drag(Card("FURN_123"), Point(spot));
            InteractiveFurnitureBehaviour box = Object.FindObjectOfType<InteractiveFurnitureBehaviour>();
            Assert.True(box.InteractiveFurnitureAnimator.SkeletonAnimation.gameObject.activeSelf);

            // Held in the middle of a drag (which no command stops in), it shows its plain sprite.
            cafe.Tap(box);
            PointerEventData finger = Press(box.gameObject, Screen(spot.x, spot.y));
            Move(finger, Screen(spot.x, spot.y - 1f));
            Assert.False(box.InteractiveFurnitureAnimator.SkeletonAnimation.gameObject.activeSelf);
            Assert.True(box.InteractiveFurnitureAnimator.BasicFurnitureAnimator.ForegroundRenderer.enabled);
            Release(finger);
            Assert.True(box.InteractiveFurnitureAnimator.SkeletonAnimation.gameObject.activeSelf);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void FurnitureDroppedWhereItCannotStandGoesBackAndAPurchasePreviewThereIsTakenAway()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            WorldManager world = cafe.Get<WorldManager>();
            Vector2 bed = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_005").Behaviour.transform.position;
            FurnitureInstance chair = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_002");
            inventory.ModifyCurrency(Currency.Tokens, 100);
            EnterDecorateMode();
            made.Clear();

            // The new café's table, never moved, dropped on a cat bed goes back to where it stood.
            FurnitureInstance table = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_001");
            Vector2 stood = table.Behaviour.transform.position;
            DragPlaced(table, bed);
            Assert.Equal(stood, (Vector2)table.Behaviour.transform.position);
            Assert.True(table.IsPlaced && table.IsInWorld);

            // A chair moved once, then dropped on a cat bed, snaps back to where it was put.
            Vector2 place = DragPlaced(chair, new Vector2(2f, 1.5f));
            DragPlaced(chair, bed);
            Assert.Equal(place, (Vector2)chair.Behaviour.transform.position);
            Assert.True(chair.IsPlaced);

            // A chair to buy dropped on the cat bed asks nothing, costs nothing and goes.
            int count = world.WorldInstance.FurnitureInstanceDB.Items.Count;
            int shown = Object.FindObjectsOfType<FurnitureBehaviour>().Length;
            cafe.Drag(Card("FURN_002"), Point(bed));
            cafe.Run("frames 10");
            Assert.False(EngineHost.FindPath(NotificationDialogue).activeInHierarchy);
            Assert.DoesNotContain(made, t => t.Currency == Currency.Tokens);
            Assert.Equal(count, world.WorldInstance.FurnitureInstanceDB.Items.Count);
            Assert.Equal(shown, Object.FindObjectsOfType<FurnitureBehaviour>().Length);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ADeclinedRecycleOrFloorPurchaseLeavesEverythingAsItWas()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            WorldManager world = cafe.Get<WorldManager>();
            cafe.ReachLevel(2);
            inventory.ModifyCurrency(Currency.Tokens, 100);
            string floor = world.GetCustomisationID(FurnitureType.WorldFloor);
            FurnitureInstance bed = world.WorldInstance.FurnitureInstanceDB.Items.First(f => f.ItemID == "FURN_006");
            EnterDecorateMode();
            made.Clear();

            // Recycling declined: the cat bed goes back where it was put.
            Vector2 place = DragPlaced(bed, new Vector2(-1f, 1.5f));
            cafe.Drag(bed.Behaviour, Object.FindObjectOfType<RecycleArea>());
            cafe.Run("frames 10", "tap " + NotificationDialogue + "/DenyButton", "frames 30");
            Assert.Contains(bed, world.WorldInstance.FurnitureInstanceDB.Items);
            Assert.Equal(place, (Vector2)bed.Behaviour.transform.position);

            // A new floor declined: the café's floor comes back.
            cafe.Drag(Card("FURN_021"), Point(Above(Card("FURN_021"), -1f)));
            cafe.Run("frames 10", "tap " + NotificationDialogue + "/DenyButton", "frames 30");
            Assert.Equal(floor, world.GetCustomisationID(FurnitureType.WorldFloor));
            Assert.Equal(floor, Object.FindObjectsOfType<CatCafe.Behaviours.Environment.CustomisableEnvironmentObject>()
                .First(o => o.FurnitureType == FurnitureType.WorldFloor).GetComponent<SpriteRenderer>().sprite.name);
            Assert.DoesNotContain(made, t => t.Currency == Currency.Tokens);
            Assert.Empty(cafe.Errors);
        }

        /// <summary>Selects placed furniture with a tap and drags it to a world point; returns where it came to rest.</summary>
        Vector2 DragPlaced(FurnitureInstance furniture, Vector2 to)
        {
            cafe.Tap(furniture.Behaviour);
            cafe.Drag(furniture.Behaviour, Point(to));
            return furniture.Behaviour.transform.position;
        }

        /// <summary>Taps the furniture button, twice if decorate mode is already open, so that the cards are built anew.</summary>
        void EnterDecorateMode()
        {
            if (cafe.Get<FurnitureManager>().IsFurnitureModeActive())
            {
                cafe.Run("tap " + FurnitureButton, "frames 30");
            }
            cafe.Run("tap " + FurnitureButton, "frames 30");
        }

        /// <summary>A customer waiting for a cat: the first cat is adopted if none is, then the clock goes on until one waits.</summary>
        CustomerBehaviour WaitingCustomer()
        {
            if (Object.FindObjectOfType<CatBehaviour>() == null)
            {
                cafe.Run("tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton", "frames 30",
                    "tap Canvas/CatInventory/BG/Viewport/Content/CatInventoryCard", "frames 30",
                    "tap Canvas/CatInfoContainer/Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton", "frames 100",
                    "key Escape", "frames 30");
            }
            return cafe.WaitForCustomer();
        }

        internal static FurnitureCard Card(string furnitureId)
        {
            return Object.FindObjectsOfType<FurnitureCard>().First(c => c._referencedFurnitureData.ID == furnitureId);
        }

        /// <summary>The floor spot straight above a card of the row at the bottom of the screen, where a card pulled up goes.</summary>
        internal static Vector2 Above(FurnitureCard card, float y)
        {
            return new Vector2(card.transform.position.x, y);
        }

        /// <summary>A world point as the drag command takes it.</summary>
        internal static string Point(Vector2 point)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", point.x, point.y);
        }

        static Vector2 Screen(float x, float y)
        {
            return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
        }

        /// <summary>The event system's part in a drag: the press, then the drag events sent to whatever object holds the drag.</summary>
        static PointerEventData Press(GameObject target, Vector2 at)
        {
            PointerEventData finger = new PointerEventData(EventSystem.current) { position = at, pointerPress = target, pointerDrag = target };
            ExecuteEvents.Execute(target, finger, ExecuteEvents.pointerDownHandler);
            finger.dragging = true;
            ExecuteEvents.Execute(target, finger, ExecuteEvents.beginDragHandler);
            return finger;
        }

        void Move(PointerEventData finger, Vector2 to)
        {
            finger.position = to;
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.dragHandler);
            cafe.Run("frames 1");
        }

        void Release(PointerEventData finger)
        {
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(finger.pointerPress, finger, ExecuteEvents.pointerUpHandler);
            cafe.Run("frames 1");
        }
    }
}
