/*
 * Shows a cat's name as a world-space text label that fades in and out by changing the alpha of a
 * shadowed text mesh. Awake finds the child "FrontText" and puts its mesh renderer on the
 * "FrontEffects" sorting layer. The fade, peek and alpha overrides all read and write that text's
 * base colour, so its alpha is the fade state. A peek fades the label in, holds it for a
 * countdown, then fades it out.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Spine.Unity;
using Spine;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.Animators
{
    public class CatNameRenderer : BehaviourWidget
    {
        private MeshRenderer _textMesh;
        public ShadowedTextMesh Text;

        #region Setup
        private void Awake()
        {
            // Awake has to run before any fade, peek or SetText call, because those use Text
            // without checking it for null.
            Text = transform.SearchForNamedChild<ShadowedTextMesh>("FrontText");
            _textMesh = Text.GetComponent<MeshRenderer>();
            _textMesh.sortingLayerName = ("FrontEffects");
        }

        private void Start()
        {

        }
        #endregion

        #region Display the World Space Widget Supports

        protected override IEnumerator FadeWidget(bool fadingIn)
        {
            if (fadingIn)
            {
                if (!_widgetIsActive)
                {
                    SetWidgetActive(true);
                    // A hidden widget is made visible at alpha 0 so the fade-in starts from
                    // invisible, not from the last alpha it had.
                    SetWidgetAlpha(0f);
                }

                // The alpha rises by speed times frame time until it reaches 1. The last step can
                // go past 1, and that ends the loop.
                while (Text.BaseColor.a < 1f)
                {
                    float newAlpha = Text.BaseColor.a + (Time.deltaTime * WIDGET_FADE_IN_SPEED);
                    SetWidgetAlpha(newAlpha);
                    yield return 0;
                }
            }
            else
            {
                while (Text.BaseColor.a > 0)
                {
                    float newAlpha = Text.BaseColor.a - (Time.deltaTime * WIDGET_FADE_OUT_SPEED);
                    SetWidgetAlpha(newAlpha);
                    yield return 0;
                }

                // The widget is turned off only after the alpha has reached zero or below.
                SetWidgetActive(false);
            }
        }

        protected override void SetDisplayWidget(bool active)
        {
            if (Text != null)
            {
                Text.gameObject.SetActive(active);
            }
        }

        protected override void SetWidgetAlpha(float alpha)
        {
            Color color = Text.BaseColor;
            Color shadowColor = Text.ShadowColor;
            // The base and shadow colours get the same alpha so the shadow fades with the text.
            // Their RGB channels stay as they were.
            color.a = shadowColor.a = alpha;
            Text.SetBaseColor(color);
            Text.SetShadowColor(shadowColor);
        }

        protected override IEnumerator PeekAtWidgetRoutine(float duration)
        {
            // This fades in from hidden or from a partial fade, but not when the label is already
            // fully shown.
            if (!_widgetIsActive || Text.BaseColor.a < 1f)
            {
                BeginFadeWidget(true);
            }

            // The cooldown can only grow. A 2-second peek while 5 seconds remain keeps 5, and a
            // 7-second peek raises it to 7.
            if (duration > _widgetDisplayCooldown)
            {
                _widgetDisplayCooldown = duration;
            }

            while (_widgetDisplayCooldown > 0f)
            {
                _widgetDisplayCooldown -= Time.deltaTime;
                yield return 0;
            }

            BeginFadeWidget(false);
        }
        #endregion

        #region Setting Text and Background
        public void SetText(string textString)
        {
            Text.SetText(textString);
        }
        #endregion
    }
}
