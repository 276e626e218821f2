namespace CatCafe.AI
{
    /// <summary>
    /// Furniture makes no decisions; it only carries the furniture's animator.
    /// </summary>
    public class FurnitureAI : AIBase
    {
    }
}
