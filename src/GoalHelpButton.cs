/*
 * Opens the help dialogue for the goal type set through SetGoalType, then fires the tutorial
 * controller's help-opened event.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

public class GoalHelpButton : MonoBehaviour
{
    ModalDialogueManager _modalManager;
    TutorialUIController _tutorialController;
    GoalType _type;

    [Inject]
    void Initialise(ModalDialogueManager modalManager, TutorialUIController tutorialController)
    {
        _modalManager = modalManager;
        _tutorialController = tutorialController;
    }

    public void CreateHelpModal()
    {
        // Without a prior SetGoalType call, _type holds the default value of GoalType.
        _modalManager.CreateGoalHelpModalDialogue(_type, null);
        _tutorialController.OnTutorialHelpOpened.Invoke();
    }

    public void SetGoalType(GoalType goalType)
    {
        _type = goalType;
    }
}
