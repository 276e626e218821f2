/*
 * Controls a menu without being a MonoBehaviour. It forwards show, hide and toggle to a
 * UIBehaviour given through SetUIBehaviour, tracks IsShowing, and raises OnShown or OnHidden after
 * each change it makes. Subclasses may register with a BackButtonManager so a back press hides the
 * menu while it shows. The minigame ShowMenu overloads treat the behaviour as a MinigameContainer
 * and pass on a customer, a cat or an initiator.
 */
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.Minigame;
using System;

namespace CatCafe.UIControllers
{
    public class UIMenuController
    {
        #region Public Properties

        public UIBehaviour UIBehaviour { get; private set; }

        public bool IsShowing { get; protected set; }

        public event EventHandler OnShown;
        public event EventHandler OnHidden;

        #endregion

        #region Managers

        private BackButtonManager _backButtonManager;

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers HandleOnBackButton under menuName. The priority defaults to 100 when not
        /// given.
        /// </summary>
        protected void InitialiseBackButton(BackButtonManager backButtonManager, string menuName, int priority = 100)
        {
            _backButtonManager = backButtonManager;
            _backButtonManager.AddBackButtonAction(menuName, HandleOnBackButton, priority);
        }

        /// <summary>
        /// Returns true only when it actually hid the menu. It returns false while the menu is
        /// hidden.
        /// </summary>
        protected virtual bool HandleOnBackButton()
        {
            if (IsShowing)
            {
                HideMenu();
                return true;
            }

            return false;
        }

        public void SetUIBehaviour(UIBehaviour uiBehaviour)
        {
            this.UIBehaviour = uiBehaviour;
        }

        public virtual void HideMenu()
        {
            // With no behaviour set, both HideMenu and ShowMenu do nothing: IsShowing keeps its
            // value and no event fires.
            if (UIBehaviour != null)
            {
                UIBehaviour.HideMenu();
                IsShowing = false;
                
                if (OnHidden != null)
                {
                    OnHidden(this, new EventArgs());
                }
            }
        }

        public virtual void ShowMenu()
        {
            if (UIBehaviour != null)
            {
                UIBehaviour.ShowMenu();
                IsShowing = true;
                
                if (OnShown != null)
                {
                    OnShown(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// These minigame overloads neither set IsShowing nor raise OnShown.
        /// </summary>
        public virtual void ShowMenu(CustomerInstance customer, Enums.MinigameType type)
        {
            var minigameContainer = UIBehaviour as MinigameContainer;
            minigameContainer.ShowMenu(customer, type);
        }

        public virtual void ShowMenu(CatInstance cat, Enums.MinigameType type)
        {
            var minigameContainer = UIBehaviour as MinigameContainer;
            minigameContainer.ShowMenu(cat, type);
        }

        public virtual void ShowMenu(MinigameInitiatorInstance minigameInitiator)
        {
            var minigameContainer = UIBehaviour as MinigameContainer;
            minigameContainer.ShowMenu(minigameInitiator);

            // Only the OpenCompartments minigame is given access to the container.
            if (minigameInitiator.MinigameType == Enums.MinigameType.OpenCompartments)
            {
                minigameContainer.GiveMinigameAccessToContainer();
            }
        }

        /// <summary>
        /// Toggling leaves IsShowing unchanged and raises no event.
        /// </summary>
        public virtual void ToggleMenu()
        {
            UIBehaviour.ToggleMenu();
        }

        /// <summary>
        /// Empty in the base. It is separate from HideMenu and does not touch IsShowing.
        /// </summary>
        public virtual void Hide()
        {
        }
        #endregion
    }
}
