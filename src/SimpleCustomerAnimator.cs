/*
 * Sets up a CustomerAnimator subclass by filling its inherited tables in code. The tables give the
 * animation names each AnimationMode may play, the tick animations for each pose, the intro
 * animations for two modes, and durations for two ticks. SetupSimpleAnimator then finds the child
 * SkeletonAnimation and its state, picks four mesh renderers by object name, and resets their
 * sorting orders.
 */
using CatCafe.Animators;
using CatCafe.Enums;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class SimpleCustomerAnimator : CustomerAnimator
{
	public void SetupSimpleAnimator()
	{
		// Some modes, such as Walking and Waiting, list more than one animation name; several
		// modes share names, e.g. Unsure uses Idle and Leaving uses Walk.
		this._modesToPoses = new Dictionary<AnimationMode, string[]>
			{
				
				{AnimationMode.Entering, new string[] {"Enter"}},
				{AnimationMode.Walking, new string[] {"Walk","Walk_Tick"}},
				{AnimationMode.Idle, new string[] {"Idle"}},
				{AnimationMode.Sitting_Floor, new string[] {"Floor_Sit"}},
				{AnimationMode.Sitting_Couch, new string[] {"Sofa_Sit","Sofa_Sit2"}},
				{AnimationMode.Conversing, new string[] {"Talk"}},
				{AnimationMode.Interacting, new string[] {"Stand_Pat"}},
				{AnimationMode.Unsure, new string[] {"Idle"}},
				{AnimationMode.Excited, new string[] {"Tap_Wait2"}},
				{AnimationMode.WaitForKitten, new string[] {"Floor_Sit"}},
				{AnimationMode.Laughing, new string[] {"Pair_Success"}},
				{AnimationMode.Waiting, new string[] {"Tap_Wait","Tap_Wait3"}},
				{AnimationMode.Wait_No_Pre, new string[] {"Tap_Wait","Tap_Wait3"}},
				{AnimationMode.Interacting_Kitten_A, new string[] {"Stand_Hold_Kitten_1"}},
				{AnimationMode.Interacting_Kitten_B, new string[] {"Stand_Hold_Kitten_2"}},
				{AnimationMode.Interacting_Kitten_C, new string[] {"Stand_Hold_Kitten_3"}},
				{AnimationMode.Carrying, new string[] { "Stand_Hold_Walk" }},
				{AnimationMode.Leaving, new string[] {"Walk"}},
				{AnimationMode.Stand_Look_Down, new string[] { "Idle_Look_Down" }},
				{AnimationMode.Floor_Sit_Look_Down, new string[] { "Floor_Sit_Look_Down" }},
				{AnimationMode.Chair_Sit_Look_Down, new string[] { "Chair_Sit_Look_Down" }},
			};

		// Only four poses have ticks, and Talk lists itself as its own tick.
		this._posesToTicks = new Dictionary<string, List<string>>
			{
				{"Floor_Sit", new List<string>{"Floor_Sit_Tick"}},
				{"Idle", new List<string>{"Idle_Tick", "Idle_Tick_2"}},
				{"Sofa_Sit", new List<string>{"Sofa_Sit_Tick"}},
				{"Talk", new List<string>{"Talk"}},
			};

		// Only Waiting and Leaving get intro animations; Wait_No_Pre shares Waiting's poses but
		// has no entry here.
		this._modesToPres = new Dictionary<AnimationMode, string[]>
		{
			{AnimationMode.Waiting, new string[] {"Tap_Wait_Pre"}},
			{AnimationMode.Leaving, new string[] { "Walk_Exit", "Walk_Exit_2" }},
		};

		// Only the two idle ticks get durations, 20 and 2.
		this._ticksToDurations = new Dictionary<string, float>
		{
			{"Idle_Tick", 20},
			{"Idle_Tick_2", 2},
		};

		this.SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		this._animationState = SkeletonAnimation.AnimationState;

		// Renderers with other names are ignored; a later renderer with the same name overwrites
		// the earlier one, and a missing name leaves that field unchanged.
		MeshRenderer[] meshRenderers = this.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			switch (meshRenderer.name)
			{
				case "Base":
					this.BaseRenderer = meshRenderer;
					break;
				case "R_Arm":
					this.RArmRenderer = meshRenderer;
					break;
				case "L_Arm":
					this.LArmRenderer = meshRenderer;
					break;
				case "Back":
					this.BackRenderer = meshRenderer;
					break;
			}
		}
		// Runs last, after the four renderer fields above are assigned.
		this.ResetRendererSortingOrders();
	}

	private void OnDestroy()
	{
	}
}
