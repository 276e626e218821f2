/*
 * Test hooks that switch the injected snapshot manager's incentivised share reward on or off.
 */
using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.Tests {
	public class SharingTests : MonoBehaviour {

		[Inject]
		private SnapshotModeManager _snapshotModeManager;

		public void AddShapshotShareIncentive(){
			_snapshotModeManager.ForceIncentivisedShareRewardActive();
		}

		public void RemoveSnapshotShareIncentive(){
			_snapshotModeManager.EndShapshotShareIncentive();
		}
	}
}
