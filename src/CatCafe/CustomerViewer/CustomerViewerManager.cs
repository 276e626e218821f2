/*
 * Drives the customer viewer scene, where each PartController picks one part of its type and the
 * manager rebuilds the previewed customer from those picks. Awake wires ViewerMixAndMatch to the
 * viewed animator and part data, and Start applies the first set of components. After that,
 * controllers call OnPartValueChanged or UpdateComponents, which refill _currentComponents, hand
 * it to _mixAndMatch and Apply it. Every rebuild ends in UpdateClashList, which replaces the clash
 * labels under ClashContents. A JSON component list can also be loaded through
 * UpdateComponents(string), which moves the controllers to match it.
 */
using System.Collections.Generic;
using System.Linq;

using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CatCafe.CustomerViewer
{
    public class CustomerViewerManager : MonoBehaviour
    {
        /// <summary>
        /// Animations for DoRandomCustomerAnimation; each plays once before Idle is queued.
        /// </summary>
        private static readonly List<string> _animationPool = new List<string>
    {
        "Floor_Sit",
        "Level_Up",
        "Pair_Success",
        "Pair_Success_7",
        "Pair_Success_8",
        "Stand_Hold",
        "Stand_Pick_Up",
        "Tap_Wait",
        "Walk",
    };

        public Transform ControllerContents;
        public Transform ClashContents;
        public SimpleCustomerAnimator ViewCustomer;

        public CustomerPartData CustomerPartData;

        private ViewerMixAndMatch _mixAndMatch;
        /// <summary>
        /// The same list instance is given to _mixAndMatch, so it sees every change made here.
        /// </summary>
        private List<CustomerComponentInstance> _currentComponents;
        private List<PartController> _partControllers;

        // Lists for determining potential part clashes, only useful for now for debugging
        private List<string[]> _clashList;
        /// <summary>
        /// Maps a part's Alias to the clash groups that part declares; it is rebuilt on each
        /// UpdateClashList.
        /// </summary>
        private Dictionary<string, List<string[]>> _partNamesToClashes;

        /// <summary>
        /// Template label, kept inactive and never destroyed; only its clones are shown.
        /// </summary>
        private Text _clashText;

        void Awake()
        {
            _mixAndMatch = new ViewerMixAndMatch(ViewCustomer, CustomerPartData, new ResourceManager());
            _currentComponents = new List<CustomerComponentInstance>();
            _partControllers = ControllerContents.GetComponentsInChildren<PartController>().ToList();

            _clashList = new List<string[]>();
            _partNamesToClashes = new Dictionary<string, List<string[]>>();

            // The template must be a child named "Clash", because UpdateClashList spares it by
            // that name.
            _clashText = ClashContents.SearchForNamedChild<Text>("Clash");
        }

        void Start()
        {
            ViewCustomer.SetupSimpleAnimator();
            _mixAndMatch.Components = _currentComponents;

            ViewCustomer.SetAnimation("Idle");
            _clashText.gameObject.SetActive(false);

            InitializeComponents();
        }

        public void OnPartValueChanged(PartController controller)
        {
            // PartIndex counts within the parts of this type in database order, so index 2 is the
            // third entry of that type; it must not be -1 here.
            var validParts = CustomerPartData.CustomerPartsDB.Items.Where(i => i.Type == controller.SlavePartType).ToList();

            var validPart = validParts[controller.PartIndex];

            // If there is already a component with this type in the current list, remove it since we are going to update it
            CustomerComponentInstance currentComponent = null;
            // Keeps the last component whose part has the controller's type.
            foreach (var component in _currentComponents)
            {
                var componentPart = CustomerPartData.CustomerPartsDB.Items.Where(i => i.ID == component.PartID).FirstOrDefault();
                if (componentPart.Type == controller.SlavePartType)
                {
                    currentComponent = component;
                }
            }

            if (currentComponent != null)
            {
                _currentComponents.Remove(currentComponent);
            }

            _currentComponents.Add(new CustomerComponentInstance(validPart.ID));

            // Rebuilds the whole list from every controller, so the result follows all
            // controllers' PartIndex values.
            UpdateComponents();
        }

        public void OnPartSetDisplay(string partType, bool display)
        {

        }

        /// <summary>
        /// Builds the first customer from each controller's starting PartIndex. It skips the types
        /// in InitiallyDisabledPartTypes by checking the list rather than by PartIndex being -1.
        /// </summary>
        public void InitializeComponents()
        {
            foreach (var controller in _partControllers)
            {
                if (PartController.InitiallyDisabledPartTypes.Contains(controller.SlavePartType))
                {
                    continue;
                }

                var validParts = CustomerPartData.CustomerPartsDB.Items.Where(i => i.Type == controller.SlavePartType).ToList();

                var validPart = validParts[controller.PartIndex];

                _currentComponents.Add(new CustomerComponentInstance(validPart.ID));
            }

            _mixAndMatch.Components = _currentComponents;
            _mixAndMatch.Apply();

            UpdateClashList();
        }

        /// <summary>
        /// Starts from an empty list. Controllers at -1 are hidden parts and are left out; every
        /// other controller adds the part at its index.
        /// </summary>
        public void UpdateComponents()
        {
            _mixAndMatch.Reset();
            _currentComponents.Clear();

            foreach (var controller in _partControllers)
            {
                if (controller.PartIndex == -1)
                {
                    continue;
                }


                var validParts = CustomerPartData.CustomerPartsDB.Items.Where(i => i.Type == controller.SlavePartType).ToList();

                var validPart = validParts[controller.PartIndex];

                _currentComponents.Add(new CustomerComponentInstance(validPart.ID));
            }

            _mixAndMatch.Components = _currentComponents;
            _mixAndMatch.Apply();

            UpdateClashList();
        }

        /// <summary>
        /// Loads components from JSON. A string starting with '/' loses its first two characters
        /// and is wrapped as an Items object, so "//[...]" becomes {"Items":[...]}. An empty result
        /// leaves the current customer unchanged.
        /// </summary>
        public void UpdateComponents(string componentString)
        {
            if (componentString[0] == '/')
            {
                string jsonString1 = "{\"Items\":";
                string jsonString2 = "}";
                string newComponentString = componentString.Substring(2);
                componentString = string.Format("{0}{1}{2}", jsonString1, newComponentString, jsonString2);
            }

            Debug.Log(componentString);

            var items = JsonHelper.FromJson<CustomerComponentInstance>(componentString);
            if (items.Any())
            {
                _mixAndMatch.Reset();
                _currentComponents.Clear();

                List<string> partTypesFound = new List<string>();

                // Each component's part gives its type. The controller for that type moves to the
                // part's position within the type and the component is kept; components with no
                // matching controller are dropped.
                foreach (var component in items)
                {
                    var componentPart = CustomerPartData.CustomerPartsDB.Items.FirstOrDefault(i => i.ID == component.PartID);

                    var partType = componentPart.Type;
                    partTypesFound.Add(partType);
                    var potentialParts =
                        CustomerPartData.CustomerPartsDB.Items.Where(i => i.Type == partType).ToList();

                    var controller = _partControllers.FirstOrDefault(i => i.SlavePartType == partType);

                    if (controller != null && potentialParts != null)
                    {
                        controller.SetStoredAndCurrentIndex(potentialParts.IndexOf(componentPart));
                        controller.UpdatePartDescription();

                        _currentComponents.Add(component);
                    }
                }

                _mixAndMatch.Components = _currentComponents;
                _mixAndMatch.Apply();

                UpdateClashList();

                // Types found in the string are shown and the others hidden. Passing false stops
                // each call from rebuilding the list from the controllers, which would replace the
                // loaded components.
                foreach (var controller in _partControllers)
                {
                    controller.SetPartActive(partTypesFound.Contains(controller.SlavePartType), false);
                }
            }
        }

        /// <summary>
        /// A part's clash group fires against a component when every tag in the group is in that
        /// component's TagList. For example, part A with group [long, hair] and part B tagged
        /// "long,hair,brown" show "B clashed with A". Each component is also tested against its own
        /// groups.
        /// </summary>
        void UpdateClashList()
        {
            _clashList = new List<string[]>();
            _partNamesToClashes = new Dictionary<string, List<string[]>>();

            // Destroy old clashtexts
            var clashTexts = ClashContents.GetComponentsInChildren<Text>();
            // Removes the old labels but keeps the template named Clash.
            foreach (var clash in clashTexts)
            {
                if (clash.gameObject.name != "Clash")
                {
                    Destroy(clash.gameObject);
                }
            }

            // Insert new clashes
            foreach (var component in _currentComponents)
            {
                var componentPart = CustomerPartData.CustomerPartsDB.Items.Where(i => i.ID == component.PartID).FirstOrDefault();
                foreach (var clash in componentPart.ClashArrays)
                {
                    _clashList.Add(clash);

                    // Groups are keyed by Alias, so parts sharing an alias pool their groups under
                    // one key.
                    if (_partNamesToClashes.ContainsKey(componentPart.Alias))
                    {
                        _partNamesToClashes[componentPart.Alias].Add(clash);
                    }
                    else
                    {
                        _partNamesToClashes[componentPart.Alias] = new List<string[]>();
                        _partNamesToClashes[componentPart.Alias].Add(clash);
                    }
                }
            }

            // Display clashes
            foreach (var component in _currentComponents)
            {
                var componentPart = CustomerPartData.CustomerPartsDB.Items.Where(i => i.ID == component.PartID).FirstOrDefault();
                foreach (var kvp in _partNamesToClashes)
                {
                    foreach (var clash in kvp.Value)
                    {
                        int count = 0;

                        foreach (var word in clash)
                        {
                            if (componentPart.TagList.Contains(word))
                            {
                                count++;
                            }
                        }

                        // If all tags found
                        if (count == clash.Length)
                        {
                            Text clashText = Instantiate(_clashText);
                            clashText.transform.SetParent(ClashContents);
                            // SetParent keeps the world transform by default, which changes local
                            // scale under a scaled parent, so the scale is reset to 1.
                            clashText.transform.localScale = new Vector3(1,1,1);
                            clashText.text = componentPart.Alias + " clashed with " + kvp.Key;
                            clashText.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        public void DoRandomCustomerAnimation()
        {
            // Queuing Idle returns the customer to rest after the one-shot animation.
            ViewCustomer.PlayAnimationOneShot(_animationPool.RandomItem());
            ViewCustomer.QueueAnimation("Idle");
        }

        /// <summary>
        /// Appends two fixed part IDs to _currentComponents, where they stay, and then logs the
        /// whole list as JSON.
        /// </summary>
        public void LogCustomerDNA()
        {
            var head = "197";
            var body = "196";

            _currentComponents.Add(new CustomerComponentInstance(head));
            _currentComponents.Add(new CustomerComponentInstance(body));

            var items = _currentComponents.ToArray();

            string json = JsonHelper.ToJson(items);
            Debug.Log(json);
        }

        public void ExitCustomerViewer()
        {
            // The scene must be in the build settings under this name.
            SceneManager.LoadScene("MainScene");
        }
    }
}
