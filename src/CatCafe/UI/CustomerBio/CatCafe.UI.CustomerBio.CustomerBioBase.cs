/*
 * Modal dialogue data for a customer's bio: the customer instance plus name, ethnicity, age and
 * occupation text, and an optional array of VIP descriptions. Two constructors fill these fields
 * and pass a non-deniable flag and the animation duration (0.2 seconds by default) to the base. A
 * third only forwards a title and description, with an empty final string.
 */
using CatCafe.Enums;
using CatCafe.Instances;

namespace CatCafe.UI.CustomerBio
{
    public class CustomerBioBase : ModalDialogueBase
    {
        public CustomerInstance CustomerInstance;
        public string Name;
        public string Ethnicity;
        public string Age;
        public string Occupation;

        public string[] VIPDescriptions;

        /// <summary>
        /// Leaves VIPDescriptions null, so code that reads it must allow for a missing array.
        /// </summary>
        public CustomerBioBase(CustomerInstance customer, string name, string ethnicity, string age, string occupation,
            ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, float animationDuration = 0.2f)
            : base(false, modalType, onDialogueDismissed, animationDuration)
        {
            CustomerInstance = customer;
            Name = name;
            Ethnicity = ethnicity;
            Age = age;
            Occupation = occupation;


            ModalType = modalType;
            OnDialogueDismissed = onDialogueDismissed;
        }

        /// <summary>
        /// Stores the array reference as given, with no check for null or empty.
        /// </summary>
        public CustomerBioBase(CustomerInstance customer, string name, string ethnicity, string age, string occupation, string[] descriptions,
            ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, float animationDuration = 0.2f)
            : base(false, modalType, onDialogueDismissed, animationDuration)
        {
            CustomerInstance = customer;
            Name = name;
            Ethnicity = ethnicity;
            Age = age;
            Occupation = occupation;
            VIPDescriptions = descriptions;

            ModalType = modalType;
            OnDialogueDismissed = onDialogueDismissed;
        }

        /// <summary>
        /// Leaves the customer and every bio field null.
        /// </summary>
        public CustomerBioBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, float animationDuration = .2f)
            : base(title, description, canDeny, modalType, onDialogueDismissed, animationDuration, string.Empty)
        {

        }
    }
}
