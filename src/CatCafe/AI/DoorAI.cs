namespace CatCafe.AI
{
    /// <summary>
    /// The door makes no decisions; customers open it through its DoorAnimator.
    /// </summary>
    public class DoorAI : AIBase
    {
    }
}
