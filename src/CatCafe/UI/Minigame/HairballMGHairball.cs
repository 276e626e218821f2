/*
 * Fades a hairball as the player rubs it. Each frame the left button is held, the pointer is
 * converted to world space; if it lies inside the collider and has moved, MinigameCleanHairball
 * gets clean points worth five times the distance moved. The image alpha is then set to one minus
 * the minigame's clean ratio, so the hairball grows fainter as cleaning progresses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Minigame
{
    public class HairballMGHairball : MonoBehaviour
    {
        private MinigameCleanHairball _minigameCleanHairball;
        private BoxCollider2D _collider;
        private Image image;
        private Vector3 mousePos;
        private Vector3 lastPos;

        private void Start()
        {
            _collider = GetComponent<BoxCollider2D>();
            image = GetComponent<Image>();

            _minigameCleanHairball = GetComponentInParent<MinigameCleanHairball>();
        }

        private void Update()
        {
            if (Input.GetMouseButton(0))
            {
                mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Matching z makes the bounds test depend only on x and y.
                mousePos.z = transform.position.z;

                if (_collider.bounds.Contains(mousePos) && mousePos != lastPos)
                {
                    // Moving 0.4 world units in one frame adds 2 clean points.
                    _minigameCleanHairball.AddCleanPoints(((Vector2)lastPos - (Vector2)mousePos).magnitude * 5);

                    // A clean ratio of 0.75 gives alpha 0.25.
                    float alpha = 1 - _minigameCleanHairball.getCleanRatio();
                    Color alphaColor = new Color(image.color.r, image.color.g, image.color.b, alpha);
                    image.color = alphaColor;
                }
            }

            // mousePos only updates while the button is held, so on a new press the first distance
            // is measured from where the previous press ended.
            lastPos = mousePos;
        }
    }
}
