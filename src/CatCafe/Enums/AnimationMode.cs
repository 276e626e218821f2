namespace CatCafe.Enums {
	/// <summary>
	/// Idle is 0, the default. The customer modes follow in CustomerAnimator's table order, then
	/// the cat, thought bubble and match-effect modes.
	/// </summary>
	public enum AnimationMode {
		Idle,
		Entering,
		Walking,
		Sitting_Floor,
		Sitting_Couch,
		Conversing,
		Interacting,
		Unsure,
		Excited,
		WaitForKitten,
		Laughing,
		Waiting,
		Wait_No_Pre,
		Interacting_Kitten_A,
		Interacting_Kitten_B,
		Interacting_Kitten_C,
		Carrying,
		Leaving,
		Stand_Look_Down,
		Floor_Sit_Look_Down,
		Chair_Sit_Look_Down,
		Running,
		Sleeping,
		Sad,
		Stand_Idle,
		Jumping_Down,
		Dragging,
		Forming,
		Unforming,
		NormalMatch,
		PerfectMatch
	}
}
