using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using System.Linq;
using CatCafe.Enums;

namespace CatCafe.Managers {
	public class BackButtonManager
	{
		/// <summary>
		/// Returns true when it handled the press, which stops lower-priority actions from running.
		/// </summary>
		public delegate bool BackButtonAction();

		private class BackButtonEvent {
			public string Tag;
			public BackButtonAction BackButtonAction;
			public int Priority;

			public BackButtonEvent(string tag, BackButtonAction backButtonAction, int priority){
				Tag = tag;
				BackButtonAction = backButtonAction;
				Priority = priority;
			}
		}

		//List of actions triggered by back button with the higher priority events checked first
		//Add events which trigger the deepest level behaviour
		IList<BackButtonEvent> _backButtonEvents = new List<BackButtonEvent>();

		/// <summary>
		/// Tags are unique. Adding an existing tag replaces its action and priority instead of
		/// creating a second entry.
		/// </summary>
		public void AddBackButtonAction(string tag, BackButtonAction backButtonAction, int priority){
			var prevBackButtonEvent = _backButtonEvents.FirstOrDefault(i => i.Tag == tag);
			if(prevBackButtonEvent != null){
				prevBackButtonEvent.Priority = priority;
				prevBackButtonEvent.BackButtonAction = backButtonAction;
			} else {
				_backButtonEvents.Add(new BackButtonEvent(tag, backButtonAction, priority));
			}
		}

		public void RemoveBackButtonAction(string tag){
			var backButtonEvent = _backButtonEvents.FirstOrDefault(i => i.Tag == tag);
			if(backButtonEvent != null){
				_backButtonEvents.Remove(backButtonEvent);
			}
		}

		public void TriggerBackButton(){
			Debug.Log("Back button!");
			// Sorted on every press, highest priority first. OrderByDescending is stable, so equal
			// priorities run in the order they were added.
			foreach(var backButtonEvent in _backButtonEvents.OrderByDescending(i=>i.Priority)){
				if (backButtonEvent.BackButtonAction())
				{
					Debug.LogFormat("Back button function found: {0}", backButtonEvent.Tag);
					//If an action frees action it should return true and break the loop
					return;
				}
			}
			Debug.Log("No valid back button action found!");
		}
	}
}
