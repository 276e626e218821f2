/*
 * Shows a short piece of text that drifts upwards on a canvas and destroys itself after DeathTimer
 * seconds. The factory builds it, parents it under the floaty text canvas unless given another
 * parent, and sets the text, localizing it by default. Setting Text starts a coroutine that, one
 * frame later, resizes the panel to the text plus padding. Start schedules the destruction and
 * picks a target FloatDistance above the start, and Update eases toward that target with
 * SmoothDamp, using DeathTimer as the smoothing time.
 */
using UnityEngine;
using UnityEngine.UI;
using CatCafe.UI.Canvases;
using CatCafe.Managers;
using Zenject;

namespace CatCafe.UI.Effects
{
    public class FloatyTextBehaviour : UIBehaviour
    {
        #region Inspector Fields

        [Header("Padding")]
        public float VerticalPadding = 12;
        public float HorizontalPadding;
        [Tooltip("The distance that this text will move vertically over its lifespan")]
        public float FloatDistance = 100;
        [Tooltip("This text's lifespan in seconds")]
        public float DeathTimer;

        #endregion

        #region Public Properties

        /// <summary>
        /// Only one resize coroutine runs at a time. Several sets within one frame share it, and it
        /// sizes to the text as it stands when the coroutine resumes. StartCoroutine needs an
        /// active GameObject.
        /// </summary>
        public string Text {
            get { return text.text; }
            set {
                text.text = value;
                if (updateSize == null) {
                    updateSize = StartCoroutine( UpdateSize() );
                }
            }
        }

        #endregion

        #region Private Fields

        private Text text;
        /// <summary>
        /// Hides the inherited Component.transform inside this class. The factory's
        /// floatyText.transform also resolves to this field, so it relies on Awake having set it.
        /// </summary>
        private RectTransform transform;

        /// <summary>
        /// Holds the pending resize coroutine and is null when none is pending.
        /// </summary>
        private Coroutine updateSize;
        private Vector2 velocity;
        private Vector2 targetPosition;

        #endregion

        #region Factory

        public class Factory : Factory<FloatyTextBehaviour>
        {
            private Transform _menuPanelCanvas;
            private LocalizationManager _localizationManager;

            public Factory() { }

            [Inject]
            public void Initialise(FloatyTextCanvas menuPanelCanvas, LocalizationManager localizationManager)
            {
                _menuPanelCanvas = menuPanelCanvas.transform;
                _localizationManager = localizationManager;
            }

            /// <summary>
            /// The text is treated as a localization key unless localize is false. Null or empty
            /// text leaves Text unset, so no resize is started.
            /// </summary>
            public FloatyTextBehaviour Create(string text, Vector2 position, float deathTimer = 2.5f, Transform parent = null, bool localize = true)
            {
                FloatyTextBehaviour floatyText = base.Create();

                if(parent == null) { parent = _menuPanelCanvas; }

                floatyText.transform.position = position;
                // SetParent keeps the world position set just above. The scale is then reset to
                // one, so the parent's scale does not shrink or grow the text.
                floatyText.transform.SetParent(parent);
                floatyText.transform.localScale = Vector3.one;
                floatyText.DeathTimer = deathTimer;

                if (!string.IsNullOrEmpty(text)) {
                    floatyText.Text = localize ? _localizationManager.GetString(text) : text;
                }

                return floatyText;
            }
        }

        #endregion

        #region Unity Callbacks

        protected void Awake() {
            text = GetComponentInChildren<Text>();
            transform = GetComponent<RectTransform>();
        }

        protected void Start()
        {
            // Awake runs inside base.Create, before the factory sets DeathTimer, so the destroy
            // delay is set here, where it is the deathTimer argument.
            Destroy(gameObject, DeathTimer);
            // The target is measured in anchored-position units, so with FloatDistance 100 the
            // text aims 100 units above where it started.
            targetPosition = transform.anchoredPosition + Vector2.up * FloatDistance;
            velocity = Vector2.zero;
        }

        protected void Update()
        {
            // SmoothDamp slows as the text nears the target. With the smoothing time equal to the
            // lifespan, the text is still easing when it is destroyed.
            Vector2 newPosition = Vector2.SmoothDamp(transform.anchoredPosition, targetPosition, ref velocity, DeathTimer, float.MaxValue, Time.deltaTime);
            transform.anchoredPosition = newPosition;
        }

        private System.Collections.IEnumerator UpdateSize() {
            // Waits one frame so the child Text's rect has its new size before it is copied.
            yield return null;
            MatchSizeToText();
            updateSize = null;
        }

        /// <summary>
        /// Copies the child text's size and adds padding. For example, a 200×30 text with
        /// HorizontalPadding 0 and VerticalPadding 12 makes a 200×42 panel.
        /// </summary>
        private void MatchSizeToText() {
            Vector2 size = text.rectTransform.sizeDelta;
            size.y += VerticalPadding;
            size.x += HorizontalPadding;
            transform.sizeDelta = size;
        }

        #endregion
    }
}
