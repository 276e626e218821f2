/*
 * Adds nothing of its own; all its behaviour comes from GoalCardBase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Goal
{
    public class GoalCardAssign : GoalCardBase
    {
    }
}
