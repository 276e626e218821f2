/*
 * When tapped, gives the reward of the goal card set through SetGoalCard; SetGoalCard must run
 * before CollectReward.
 */
using UnityEngine;

namespace CatCafe.UI.UIButton
{
    public class GoalCollectButton : MonoBehaviour
    {
        UI.Goal.GoalCardBase _goalCardBase;

        public void SetGoalCard(UI.Goal.GoalCardBase goalCardBase)
        {
            _goalCardBase = goalCardBase;
        }

        public void CollectReward()
        {
            _goalCardBase.GiveReward();
        }

    }

}
