/*
 * Test hooks that hand fixed gift strings to the injected item manager, one call per string; the
 * epic-items run sends six strings in sequence.
 */
using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.Tests {

	public class ItemGiftingTests : MonoBehaviour {

		[Inject]
		private ItemManager _itemManager;
		
		/// <summary>
		/// Gives each item of the gift string through the item manager.
		/// </summary>
		private void TestItemGifting(string item){
			// The whole string, including any colon-separated suffix, is passed unchanged, and any
			// parsing happens in the item manager.
			_itemManager.GiveItem(item);
		}

		public void RunGiftTest1(){
			TestItemGifting("I_UP_C1:2");
		}

		public void RunGiftTest2(){
			TestItemGifting("U:1");
		}

		public void RunGiftCatTest(){
			TestItemGifting("CAT_003");
		}

		public void RunGiftHC(){
			TestItemGifting("HC:10");
		}

		public void RunGiftFC(){
			TestItemGifting("Tokens:100");
		}

		public void RunGiveEpicItems(){
			TestItemGifting("SC:537");
			TestItemGifting("C:100");
			TestItemGifting("U:90");
			TestItemGifting("R:50");
			TestItemGifting("E:30");
			TestItemGifting("L:15");
		}
	}
}
