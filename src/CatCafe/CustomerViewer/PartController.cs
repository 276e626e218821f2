/*
 * Each controller owns one part type (SlavePartType) and steps through the parts of that type with
 * two arrow buttons, wrapping at either end. PartIndex holds the chosen position, or -1 while the
 * part is hidden, and _storedIndex remembers the last position so that showing the part again
 * restores it. Every change updates the label and calls back into CustomerViewerManager, which
 * rebuilds the customer from all controllers' PartIndex values. Children named L_Arrow, R_Arrow,
 * HideButton and PartValue are found in Awake and wired in Start.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Runaway.Extensions;

using CatCafe.Data;

namespace CatCafe.CustomerViewer
{
    public class PartController : MonoBehaviour
    {
        public string SlavePartType;
        [HideInInspector]
        public int PartIndex;

        /// <summary>
        /// Last visible index, restored on show; it starts at 0.
        /// </summary>
        private int _storedIndex;

        private bool _partIsActive = true;

        /// <summary>
        /// Types that start hidden; the manager also skips these when it builds the first customer.
        /// </summary>
        public static List<string> InitiallyDisabledPartTypes = new List<string>
        {
            "Beards",
            "Skirts",
            "Hats",
            "Socks"
        };

        private ChangePartButton _LArrow;
        private ChangePartButton _RArrow;
        private Button _hideButton;
        private Image _hideButtonImage;
        private Text _partDescription;

        /// <summary>
        /// Parts of SlavePartType in database order. The manager filters the same way, so both
        /// agree on what an index means.
        /// </summary>
        private List<PartItemData> _slaveParts;

        public CustomerViewerManager CustomerViewerManager;
        public CustomerPartData CustomerPartData;
		
        void Awake()
        {
            _LArrow = transform.SearchForNamedChild<ChangePartButton>("L_Arrow");
            _RArrow = transform.SearchForNamedChild<ChangePartButton>("R_Arrow");
            _hideButton = transform.SearchForNamedChild<Button>("HideButton");
            _hideButtonImage = _hideButton.GetComponent<Image>();
            _partDescription = transform.SearchForNamedChild<Text>("PartValue");
        }

        void Start()
        {
            // Done in Start, because CustomerPartData fills the database in its Awake.
            _slaveParts = CustomerPartData.CustomerPartsDB.Items.Where(i => i.Type == SlavePartType).ToList();
            if (_slaveParts.Count == 0)
            {
                Debug.LogWarning("No parts found of type: " + SlavePartType);
            }

            _LArrow.OnPartChanged += HandlePartChanged;
            _RArrow.OnPartChanged += HandlePartChanged;

            if (InitiallyDisabledPartTypes.Contains(SlavePartType))
            {
                SetHideButtonImageActive(false);
                _partIsActive = false;
                // _storedIndex stays 0, so the first show picks the first part of the type.
                PartIndex = -1;
            }

            UpdatePartDescription();
        }

        /// <summary>
        /// While hidden, a tap only shows the part at its stored index and ignores delta. Otherwise
        /// the index steps and wraps: with 5 parts, 4 + 1 becomes 0 and 0 - 1 becomes 4.
        /// </summary>
        private void HandlePartChanged(int delta)
        {
            if (!_partIsActive)
            {
                PartIndex = _storedIndex;
                _partIsActive = true;
            }
            else
            {
                int newIndex = PartIndex + delta;
                if (newIndex >= _slaveParts.Count)
                {
                    newIndex = 0;
                }

                if (newIndex < 0)
                {
                    newIndex = _slaveParts.Count - 1;
                }

                PartIndex = newIndex;
            }

            SetHideButtonImageActive(true);
            UpdatePartDescription();
            CustomerViewerManager.OnPartValueChanged(this);
        }

        /// <summary>
        /// Hiding saves PartIndex and then sets it to -1; showing restores the saved index. Passing
        /// false skips the manager rebuild.
        /// </summary>
        public void SetPartActive(bool active, bool shouldUpdateComponents = true)
        {
            _partIsActive = active;

            if (active)
            {
                SetHideButtonImageActive(true);
                PartIndex = _storedIndex;
            }
            else
            {
                SetHideButtonImageActive(false);
                _storedIndex = PartIndex;
                PartIndex = -1;
            }

            UpdatePartDescription();

            if (shouldUpdateComponents)
            {
                CustomerViewerManager.UpdateComponents();
            }
        }

        public void HandleTogglePart()
        {
            SetPartActive(!_partIsActive);
        }

        /// <summary>
        /// Alpha 1 marks the part as shown and 0.3 as hidden.
        /// </summary>
        void SetHideButtonImageActive(bool active)
        {
            Color color = _hideButtonImage.color;

            if (active)
            {
                color.a = 1f;
            }
            else
            {
                color.a = 0.3f;
            }

            _hideButtonImage.color = color;
        }

        public void SetStoredAndCurrentIndex(int newIndex)
        {
            // Setting both keeps this position across a later hide and show.
            PartIndex = _storedIndex = newIndex;
        }

        /// <summary>
        /// Shows "IdInType: Alias", so IdInType 3 with Alias Cap gives "3: Cap"; the label is empty
        /// while the part is hidden.
        /// </summary>
        public void UpdatePartDescription()
        {
            if (_partIsActive)
            {
                var part = _slaveParts[PartIndex];
                string partDescriptionString = part.IdInType + ": " + part.Alias;
                _partDescription.text = partDescriptionString;
            }
            else
            {
                _partDescription.text = string.Empty;
            }
        }
    }
}
