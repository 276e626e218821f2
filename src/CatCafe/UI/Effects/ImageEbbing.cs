/*
 * Fades an Image's alpha up to 1 and back down to a lower limit of 0.2, over and over, at EbbSpeed
 * alpha units per second while Ebb is true; clearing Ebb hides the image at alpha 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Effects
{
    public class ImageEbbing : MonoBehaviour
    {

        UnityEngine.UI.Image _imageToEbb;
        public float EbbSpeed = 1.0f;
        bool _ebbBirghter = true;

        public bool Ebb = true;
        float _lowerLim = 0.2f;

        void Awake()
        {
            _imageToEbb = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            if (Ebb)
            {
                if (_ebbBirghter)
                {
                    // Direction flips on the next frame once alpha passes a limit; with EbbSpeed
                    // 1, a climb from 0.2 to 1 takes about 0.8 s.
                    if (_imageToEbb.color.a < 1.0f)
                    {
                        _imageToEbb.color = new Color(_imageToEbb.color.r, _imageToEbb.color.g, _imageToEbb.color.b, _imageToEbb.color.a + EbbSpeed * Time.deltaTime);
                    }
                    else
                    {
                        _ebbBirghter = false;
                    }
                }
                else
                {
                    if (_imageToEbb.color.a >= _lowerLim)
                    {
                        _imageToEbb.color = new Color(_imageToEbb.color.r, _imageToEbb.color.g, _imageToEbb.color.b, _imageToEbb.color.a - EbbSpeed * Time.deltaTime);
                    }
                    else
                    {
                        _ebbBirghter = true;
                    }
                }
            }
            else
            {
                // Alpha 0 is below the lower limit, so when Ebb is set again the direction flips
                // to brightening on the next frame and the fade starts from zero.
                _ebbBirghter = false;
                _imageToEbb.color = new Color(_imageToEbb.color.r, _imageToEbb.color.g, _imageToEbb.color.b, 0);
            }
        }

    }
}
