/*
 * Hides the developer menu on Awake, then shows it again only when the injected settings enable
 * it. When shown, it wires each child Button to a DebugCommands handler by matching the button's
 * GameObject name against a fixed set of strings. Buttons whose names match none of the cases get
 * no listener, and unmatched handlers are simply never wired. The menu's visibility and wiring are
 * settled once, in Awake, so changing the setting later has no effect on an already awakened menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CatCafe.Injection;

namespace CatCafe.UI.Dev{
	public class DevMenu : UIBehaviour {
		//Variable Dependancies
		[Inject] private GlobalSettings _globalSettings;
		/// <summary>
		/// _debugCommands supplies every handler wired below, while _globalSettings decides whether
		/// the menu appears at all.
		/// </summary>
		[Inject] private DebugCommands _debugCommands;

		/// <summary>
		/// Awake reads both injected fields, so injection must already have filled them by the time
		/// Unity calls it.
		/// </summary>
		private void Awake(){

			//Default Off
			this.gameObject.SetActive(false);
		
			//Turning DEV Tools On
			if (_globalSettings.DevMenuEnabled) {
				// Reactivating before the search matters: GetComponentsInChildren skips components
				// on inactive objects by default, so no buttons would be found while this object
				// stayed inactive.
				this.gameObject.SetActive(true);
				// The search also returns a Button on this object itself, not only on its
				// descendants, and still skips any child that is inactive on its own.
				Button[] allButton = GetComponentsInChildren<Button>();
				foreach (Button bt in allButton) {
					// Matching uses the exact, case-sensitive GameObject name, so a renamed button
					// silently gets no listener, and several buttons sharing one name each get the
					// same handler.
					switch (bt.name) {
							case "ResetGameButton":
							bt.onClick.AddListener(_debugCommands.ResetGameButtonHandler);
							break;

							case "GiveXPButton":
							bt.onClick.AddListener(_debugCommands.GiveXPButtonHandler);
							break;

							case "GiveSCButton":
							bt.onClick.AddListener(_debugCommands.GiveSCButtonHandler);
							break;

							case "GiveHCButton":
							bt.onClick.AddListener(_debugCommands.GiveHCButtonHandler);
							break;

							case "GiveFCButton":
							bt.onClick.AddListener(_debugCommands.GiveFCHandler);
							break;

							case "GiveFurnitureButton":
							bt.onClick.AddListener(_debugCommands.GiveFurnitureButtonHandler);
							break;

							case "GiveHearts":
							bt.onClick.AddListener(_debugCommands.GiveHeartsHandler);
							break;

							case "LevelUpAllCats":
							bt.onClick.AddListener(_debugCommands.LevelUpAllCats);
							break;

							// The scene name and the handler name differ here, so this button must
							// stay named CheatTimeButton to reach the skip-time handler.
							case "CheatTimeButton":
							bt.onClick.AddListener(_debugCommands.SkipTimeButtonHandler);
							break;
							
							case "StopMinigames":
							bt.onClick.AddListener(_debugCommands.StopMinigamesHandler);
							break;

							case "GiveAllCatsButton":
							bt.onClick.AddListener(_debugCommands.GiveAllCatsHandler);
							break;

							case "CustomerViewer":
							bt.onClick.AddListener(_debugCommands.GoToCustomerViewerHandler);
							break;

							case "GiveItems":
							bt.onClick.AddListener(_debugCommands.GiveItemsHandler);
							break;

							case "IntroduceVIPCustomer":
							bt.onClick.AddListener(_debugCommands.IntroduceVIPCustomerHandler);
							break;

							case "TriggerBrushMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerBrushMinigameHandler);
							break;

							case "TriggerDrinkMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerDrinkMinigameHandler);
							break;

							case "TriggerPawprintsMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerPawprintsMinigameHandler);
							break;

							case "TriggerSaladMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerSaladMinigameHandler);
							break;

							case "TriggerSundaeMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerSundaeMinigameHandler);
							break;

							case "TriggerSmoothieMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerSmoothieMinigameHandler);
							break;

							case "TriggerAdMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerAdMinigameHandler);
							break;

							case "TriggerWaffleMinigame":
							bt.onClick.AddListener(_debugCommands.TriggerWaffleMinigameHandler);
							break;

							case "GiveCatHearts":
							bt.onClick.AddListener(_debugCommands.GiveCatHearts);
							break;

							// Unlike the other cases, this name contains a space, so the scene
							// object must be named with that space for the match to succeed.
							case "Free Delivery":
							bt.onClick.AddListener(_debugCommands.FreeDelivery);
							break;

							case "IntroduceCherry":
							bt.onClick.AddListener(_debugCommands.IntroduceCherryHandler);
							break;

							case "IntroduceSarah":
							bt.onClick.AddListener(_debugCommands.IntroduceSarahHandler);
							break;

							case "IntroduceRiley":
							bt.onClick.AddListener(_debugCommands.IntroduceRileyHandler);
							break;

							case "IntroduceJunSeo":
							bt.onClick.AddListener(_debugCommands.IntroduceJunSeoHandler);
							break;

							case "IntroduceJordan":
							bt.onClick.AddListener(_debugCommands.IntroduceJordanHandler);
							break;

							case "IntroduceSuzy":
							bt.onClick.AddListener(_debugCommands.IntroduceSuzyHandler);
							break;

							case "ToggleShareIncentive":
							bt.onClick.AddListener(_debugCommands.ToggleIncentivisedShare);
							break;

							case "IntroduceUniqueCustomer":
							bt.onClick.AddListener(_debugCommands.ArriveUniqueCustomer);
							break;

							case "IntroduceShelby":
							bt.onClick.AddListener(_debugCommands.ArriveShelby);
							break;
					}


				}
			}
		}


	}

}
