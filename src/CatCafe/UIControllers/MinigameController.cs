/*
 * Thin controller for the minigame container. The three ShowMenu overloads for customers, cats and
 * minigame initiators all defer to the base class. GiveRewardAndKill and KillNoReward end the
 * minigame through the container, either with the success effect and reward or without them.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Minigame;
using UnityEngine;
using Zenject;

namespace CatCafe.UIControllers
{
	public class MinigameController : UIMenuController
	{
		MinigameContainer _minigameContainer;

		[Inject]
		public void Initialise(MinigameContainer minigameContainer)
		{
			_minigameContainer = minigameContainer;
			SetUIBehaviour(_minigameContainer);
		}

		public override void ShowMenu(CustomerInstance customer, MinigameType type)
		{
			base.ShowMenu(customer, type);
		}

		public override void ShowMenu(CatInstance cat, MinigameType type)
		{
			base.ShowMenu(cat, type);
		}

		public override void ShowMenu(MinigameInitiatorInstance minigameInitiator)
		{
			base.ShowMenu(minigameInitiator);
		}

		public void GiveRewardAndKill()
		{
			_minigameContainer.SuccessEffectAndGiveRewardAndHide();
		}

		public void KillNoReward()
		{
			_minigameContainer.ExitMinigame();
		}
	}
}
