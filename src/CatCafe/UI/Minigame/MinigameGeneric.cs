/*
 * Shows a simple minigame panel with one message and an OK button that ends the minigame through
 * MinigameManager. The nested Factory creates the panel, relying on Zenject injection during
 * creation to fill a name-to-Text lookup, and then writes the given text into the label named
 * MinigameText. All label changes go through that lookup, keyed by GameObject name.
 */
using CatCafe.Instances;
using CatCafe.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameGeneric : MonoBehaviour
    {
        private MinigameManager _minigameManager;
        public bool ButtonEnabled = true;
        public bool UpgradeEnabled = false;

        Dictionary<string, Text> _labels;
        Button _okayButton;
        private string _gameText;

        public class Factory : Factory<MinigameGeneric>
        {
            [Inject]
            public new void Initialise()
            {
            }

            public MinigameGeneric Create(string gameText, CustomerInstance instance)
            {
                var obj = base.Create();

                obj._gameText = gameText;
                obj.UpdateStrings();

                return obj;
            }
        }

        [Inject]
        public void Initialise(MinigameManager minigameManager)
        {
            _minigameManager = minigameManager;

            // The keys are the GameObject names of every Text under this object. Two Texts with
            // the same name make Dictionary.Add throw.
            _labels = new Dictionary<string, Text>();

            // The first Button found in the hierarchy becomes the OK button.
            _okayButton = GetComponentInChildren<Button>();

            var textComponents = GetComponentsInChildren<Text>();

            foreach (var text in textComponents)
            {
                _labels.Add(text.name, text);
            }
        }

        void Start()
        {
            _okayButton.onClick.AddListener(TaskOnClick);
        }

        void TaskOnClick()
        {
            _minigameManager.DestroyMinigame(true);
        }
        public void UpdateStrings()
        {
            SetLabelByKey("MinigameText", _gameText);
        }

        /// <summary>
        /// A key that matches no Text name throws KeyNotFoundException; the same applies to
        /// SetLabelColorByKey.
        /// </summary>
        public void SetLabelByKey(string key, string text)
        {
            _labels[key].text = text;
        }

        public void SetLabelColorByKey(string key, Color color)
        {
            _labels[key].color = color;
        }
    }
}
