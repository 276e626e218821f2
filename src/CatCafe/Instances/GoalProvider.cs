/*
 * Serializable list-backed store of GoalInstance objects, reusing ItemInstanceProvider's lookup
 * logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class GoalProvider : ItemInstanceProvider<GoalInstance>
    {
    }
}
