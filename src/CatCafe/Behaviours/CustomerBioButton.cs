/*
 * A tappable button that opens a customer's bio dialogue. SetCustomerInstance caches the display
 * strings (name, age, ethnicity, occupation and, for VIPs, description paragraphs) once the
 * instance has random data. A tap passes these strings to ModalDialogueManager, which opens either
 * the VIP or the regular dialogue. Further taps are ignored while a dialogue is open. When it is
 * dismissed, a customer still waiting for service is selected again.
 */
using UnityEngine;
using CatCafe.AI;
using UnityEngine.EventSystems;
using CatCafe.Instances;
using CatCafe.Enums;
using CatCafe.UI;
using CatCafe.Data;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.Behaviours
{
    public class CustomerBioButton : InteractableBehaviour
    {
        private ModalDialogueManager _modalDialogueManager;
        private DataManager _dataManager;
        private ResourceManager _resourceManager;
        private CustomerManager _customerManager;

        private CustomerInstance _customerInstance;
        private RandomCustomerInstance _randomCustomerInstance;

        private TextMesh _nameText;

        private ItemSelectionScrollViewManager _scrollViewManager;
        private VIPManager _vipManager;

        private string _name;
        private string _ethnicity;
        private string _age;
        private string _occupation;
        private string[] _descriptions;

        /// <summary>
        /// Cleared while a bio dialogue is open and set again by OnDismissed, so repeated taps
        /// cannot stack dialogues.
        /// </summary>
        private bool _buttonIsTappable = true;

        [Inject]
        void Initialize(ModalDialogueManager modalDialogueManager, DataManager dataManager, ResourceManager resourceManager,
            CustomerManager customerManager, ItemSelectionScrollViewManager scrollViewManager, VIPManager vipManager)
        {
            _modalDialogueManager = modalDialogueManager;
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _customerManager = customerManager;
            _scrollViewManager = scrollViewManager;
            _vipManager = vipManager;

            _nameText = GetComponentInParent<TextMesh>();
        }

        public void SetCustomerInstance(CustomerInstance customerInstance)
        {
            _customerInstance = customerInstance;

            // Without generated random data the fields are not filled and keep their previous
            // values, which are null for a fresh button.
            if(!customerInstance.HasRandomInstanceGenerated)
            {
                return;
            }

            _randomCustomerInstance = customerInstance.RandomCustomerInstance;

            SetFields();
        }

        public override void OnTapStart(PointerEventData data)
        {
            if (_buttonIsTappable)
            {
                OpenBioDialogue();
            }
        }

        public void OpenBioDialogue()
        {
            _scrollViewManager.DeselectAllCustomers();

            // CustomerManager's check decides whether the VIP dialogue is used, not IsVIPInstance.
            // Only the VIP dialogue receives the description paragraphs.
            if (_customerManager.VIPCustomerShouldAppearAsVIP(_customerInstance))
            {
                _modalDialogueManager.CreateVIPCustomerBioDialogue(_customerInstance, _name, _ethnicity, _age, _occupation, _descriptions, ModalDialogueType.VIPCustomerBio, OnDismissed);
            }
            else
            {
                _modalDialogueManager.CreateCustomerBioDialogue(_customerInstance, _name, _ethnicity, _age, _occupation, ModalDialogueType.CustomerBio, OnDismissed);
            }

            _buttonIsTappable = false;
        }

        private void OnDismissed(bool accepted)
        {
            CustomerBehaviour customer = _customerInstance.Behaviour as CustomerBehaviour;
            CustomerAI customerAI = customer.AI as CustomerAI;

            // Only a customer waiting for service is reselected. The close-all container reopens,
            // the customer becomes the target, and its thought bubble and name tag are shown
            // again.
            if (customerAI.CurrentAction == CustomerAction.WaitForService)
            {
                _scrollViewManager.OpenCloseAllWindowsContainer();
                _scrollViewManager.SetTargetCustomer(customer);
                customerAI.BehaviourThoughtBubble.SetFocus(true);
                customer.NameTag.SetWidgetActive(true);
            }

            _buttonIsTappable = true;
        }


        void SetFields()
        {
            // VIPs get their age and paragraphs from VIPManager by ItemID, with an empty
            // ethnicity. Other customers get no paragraphs, and their age and ethnicity come from
            // the random instance.
            if(_customerInstance.IsVIPInstance)
            {
                _descriptions = _vipManager.GetParagraphsForVIPCustomer(_customerInstance.ItemID);
                _ethnicity = string.Empty;
                _age = _vipManager.GetAgeForVIPCustomer(_customerInstance.ItemID).ToString();
            }
            else
            {
                _descriptions = new string[0];
                _ethnicity = GetDisplayStringForEthnicity(_randomCustomerInstance.Ethnicity);
                _age = _randomCustomerInstance.Age.ToString();
            }
            
            _name = _customerManager.GetCustomerName(_customerInstance);
            _occupation = _customerManager.GetCustomerOccupation(_customerInstance);
        }

        string GetDisplayStringForEthnicity(Ethnicity ethnicity)
        {
            // Example: Ethnicity.America shows as "United States", and any other value shows as
            // its enum name.
            string displayString = ethnicity.ToString();

            switch(ethnicity)
            {
                case Ethnicity.America:
                    displayString = "United States";
                    break;
            }

            return displayString;
        }
    }
}
