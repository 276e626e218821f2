/*
 * Test hook that asks the injected goal manager for new goals, passing true.
 */
using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.Tests {

	public class GoalTests : MonoBehaviour {

		[Inject]
		GoalManager _goalManager;

		public void ForceNewGoals(){
			_goalManager.GetNewGoals(true);
		}
	}
}
