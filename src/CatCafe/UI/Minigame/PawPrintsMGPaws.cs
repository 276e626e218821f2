/*
 * Lets the player scrub away paw prints or a coffee spill by erasing alpha from the mess images'
 * textures as the pointer drags. Awake picks each mess image's sprite from typeToClean and the
 * graphics setting, caches per-image texture-to-rect ratios, and counts the visible pixels of all
 * images into _numPixels. Each drag event stamps an interpolated brush stroke, from the last
 * cached pointer position to the event position, into a per-image texture copy. Cleared pixels are
 * reported to the parent MinigameCleanPawPrints as fractions of _numPixels, with throttled
 * particle and sound feedback. FadeOutRemainingMess fades whatever is left.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class PawPrintsMGPaws : InteractableBehaviour
    {
        private MinigameCleanPawPrints _minigameCleanPawPrints;
        private Image _maskImage;
        private Vector2 _lastMousePos;
        private Texture2D _lastTex;
        private int _numPixels;

        /// <summary>
        /// This is the step, in texture pixels, between brush stamps along one stroke.
        /// </summary>
        private float _interpolationAccuracy = 20;
        /// <summary>
        /// A pixel whose alpha falls below this after brushing is cleared fully and scored.
        /// </summary>
        private float _alphaToAccept = 0.3f;
        private int _cursorRadius = 100;
        private ParticleSystem _cleanFeedback;
        private Camera _mainCam;
        private RectTransform _rt;
        private float _xRatio;
        private float _yRatio;
        private Texture2D _brush;
        
        /// <summary>
        /// These parallel arrays are indexed like _maskImages. For each mess image they hold its
        /// rect, its texture pixels per rect unit, and its lazily made writable texture copy.
        /// </summary>
        private Image[] _maskImages;
        private RectTransform[] _rts;
        private float[] _xRatios;
        private float[] _yRatios;
        private Texture2D[] _lastTexs;

        /// <summary>
        /// These are the seconds between scrub sounds and between particle bursts. The matching
        /// cooldown fields count up in Update.
        /// </summary>
        public float ScrubAudioTimeout = 0.5f;
        public float ScrubParticleTimeout = 0.1f;
        public CleaningMGType typeToClean;

        //cacheing vars to save on compute time
        private float _scrubAudioCooldown;
        private float _scrubParticleCooldown;
        private AudioManager _audioManager;
        private DeviceManager _deviceManager;
        private ResourceManager _resourceManager;

        [Inject]
        private void Initialize(AudioManager audioManager, DeviceManager deviceManager, ResourceManager resourceManager)
        {
            _audioManager = audioManager;
            _deviceManager = deviceManager;
            _resourceManager = resourceManager;
        }

        private void Awake()
        {
            _cleanFeedback = transform.parent.SearchForNamedChild<ParticleSystem>("ScrubParticles");
            // Every Image under the sibling named PawPrints is a mess image to clean.
            _maskImages = transform.parent.SearchForNamedChild("PawPrints").GetComponentsInChildren<Image>();
            
            _rts = new RectTransform[_maskImages.Length];
            _xRatios = new float[_maskImages.Length];
            _yRatios = new float[_maskImages.Length];
            _lastTexs = new Texture2D[_maskImages.Length];

            for (int i = 0; i < _maskImages.Length; i++)
            {
                switch (typeToClean)
                {
                    case CleaningMGType.Paws:
                        _maskImages[i].sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/Paw_Single");
                        break;
                    case CleaningMGType.CoffeeSpill:
                        if (i == 0)
                        {
                            _maskImages[i].sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/SpillBig");
                        }
                        else
                        {
                            _maskImages[i].sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/SpillSmall");
                        }
                        break;
                }
                
                // Low graphics mode, or any platform other than iOS, swaps in the sprite of the
                // same name plus _LowRes. This reads _deviceManager, so injection must run before
                // Awake.
                if (PlayerPrefs.GetInt("LowGraphicsMode", 0) == 1 || !_deviceManager.IsiOS())
                {
                    _maskImages[i].sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/" + _maskImages[i].sprite.name + "_LowRes");
                }
                
                _rts[i] = _maskImages[i].transform as RectTransform;
                // The ratio is texture pixels per rect unit. For example, a 512-pixel texture
                // shown in a 256-unit rect gives 2. It turns local pointer positions into pixel
                // coordinates.
                _xRatios[i] = _maskImages[i].mainTexture.width / _rts[i].rect.width;
                _yRatios[i] = _maskImages[i].mainTexture.height / _rts[i].rect.height;
            }

            // This counts pixels with alpha above 0.1 across all mess images, giving the
            // denominator for clean points. GetPixel requires the textures to be readable.
            for (int i = 0; i < _maskImages.Length; i++)
            {
                for (int j = 0; j < _maskImages[i].mainTexture.height; j++)
                {
                    for (int k = 0; k < _maskImages[i].mainTexture.width; k++)
                    {
                        if ((_maskImages[i].mainTexture as Texture2D).GetPixel(k, j).a > 0.1f)
                        {
                            _numPixels++;
                        }
                    }
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            _mainCam = Camera.main;
            _minigameCleanPawPrints = GetComponentInParent<MinigameCleanPawPrints>();
            // GetComponentInChildren checks the parent itself before its children, so this is the
            // first Image found from there.
            _maskImage = transform.parent.GetComponentInChildren<Image>();

            // The low-res path loads a low-res brush and uses a 10-pixel cursor radius.
            if (PlayerPrefs.GetInt("LowGraphicsMode", 0) == 1 || !_deviceManager.IsiOS())
            {
                _brush = Resources.Load<Texture2D>("Sprites/Minigames/PawprintMinigame/brush_LowRes");

                switch (typeToClean)
                {
                    case CleaningMGType.Paws:
                        _cursorRadius = 10;
                        _maskImage.sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/Paw_Big_Single_LowRes");
                        break;
                    case CleaningMGType.CoffeeSpill:
                        _cursorRadius = 10;
                        break;
                }
            }
            else
            {
                _brush = Resources.Load<Texture2D>("Sprites/Minigames/PawprintMinigame/brush");
                _maskImage.sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/Paw_Single");
            }

            _rt = _maskImage.transform as RectTransform;
            _xRatio = _maskImage.mainTexture.width / _rt.rect.width;
            _yRatio = _maskImage.mainTexture.height / _rt.rect.height;
        }

        private void Update()
        {
            // The position is cached each frame so a drag event can draw a segment from it to the
            // event's own position.
            _lastMousePos = Input.mousePosition;
            _scrubAudioCooldown += Time.deltaTime;
            _scrubParticleCooldown += Time.deltaTime;
        }

        public override void OnDrag(PointerEventData data)
        {
            IndividualPawPrints(data);
        }

        public override void OnBeginDrag(PointerEventData data)
        {
            IndividualPawPrints(data);
        }

        public override void OnEndDrag(PointerEventData data)
        {
        }

        /// <summary>
        /// This runs for every mess image. An image is skipped only when the event position cannot
        /// be projected onto its rect's plane, not when the pointer lies outside the rect. The
        /// bounds clamps below keep each stamp inside the texture.
        /// </summary>
        private void IndividualPawPrints(PointerEventData data)
        {
            Vector2 p, l;

            for (int i = 0; i < _maskImages.Length; i++)
            {
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rts[i], data.position,
                        data.pressEventCamera, out p))
                {
                    continue;
                }

                // Convert to brush space.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_rts[i],
                    _lastMousePos, data.pressEventCamera, out l);
                // Convert touch pos to local space.
                p -= _rts[i].rect.min;
                l -= _rts[i].rect.min;

                // Both points are now relative to the rect's bottom-left corner, the same origin
                // as texture pixel (0,0), and the ratios scale them to pixels.
                var convertedV2 = new Vector2(p.x * _xRatios[i], p.y * _yRatios[i]);
                var convertedL2 = new Vector2(l.x * _xRatios[i], l.y * _yRatios[i]);
                var pointDifference = convertedV2 - convertedL2;

                if (_lastTexs[i] == null)
                {
                    // The first touch clones the texture so erasing never alters the source
                    // texture. From then on the renderer shows the clone.
                    _lastTexs[i] = Instantiate(_maskImages[i].mainTexture) as Texture2D;
                }

                Texture2D tex = _lastTexs[i];

                _maskImages[i].canvasRenderer.SetTexture(tex);

                // This stamps the brush every _interpolationAccuracy pixels along the segment from
                // the cached position to the current one. For example, a 50-pixel segment stamps
                // at 0, 20 and 40, and a zero-length segment stamps nothing.
                for (float f = 0; f < pointDifference.magnitude; f += _interpolationAccuracy)
                {
                    Vector2 p2 = new Vector2(Mathf.Lerp(convertedL2.x, convertedV2.x, f / pointDifference.magnitude),
                        Mathf.Lerp(convertedL2.y, convertedV2.y, f / pointDifference.magnitude));

                    // Convert p2 to point on brush
                    Vector2 brushCenter = new Vector2((int)p2.x - _brush.width / 2, (int)p2.y - _brush.width / 2);

                    // brushCenter holds the stamp's bottom-left corner in texture pixels, clamped
                    // here to 0. Half the brush width is used for both axes.
                    if (brushCenter.x < 0)
                    {
                        brushCenter.x = 0;
                    }

                    if (brushCenter.y < 0)
                    {
                        brushCenter.y = 0;
                    }

                    // 2) Handle bounds (brush must always be within texture image)
                    int realBrushXMax = (int)p2.x + (_brush.width / 2);
                    int realBrushYMax = (int)p2.y + (_brush.width / 2);

                    // The top and right edges are clamped to the texture size so the region stays
                    // inside the texture.
                    if (realBrushXMax > tex.width)
                    {
                        realBrushXMax = tex.width;
                    }

                    if (realBrushYMax > tex.height)
                    {
                        realBrushYMax = tex.height;
                    }

                    var brushWidth = (int)(realBrushXMax - brushCenter.x);
                    var brushHeight = (int)(realBrushYMax - brushCenter.y);

                    // These are the brush pixels to skip where the stamp was cut off. Take a
                    // 64-pixel brush at x = 10: the left edge −22 clamps to 0, the right edge is
                    // 42, the width is 42 and the offset is 22, so brush columns 22 to 63 are
                    // used. Past the texture's midpoint the cut falls on the far side, so the
                    // offset resets to 0 and the brush is read from its start.
                    int realBrushOffsetX = _brush.width - brushWidth;
                    int realBrushOffsetY = _brush.height - brushHeight;

                    if ((int)p2.x > tex.width / 2)
                    {
                        realBrushOffsetX = 0;
                    }

                    if ((int)p2.y > tex.height / 2)
                    {
                        realBrushOffsetY = 0;
                    }

                    // 3) Get brush pixel data
                    if (brushWidth > 0 && brushHeight > 0)
                    {
                        // Both arrays hold brushWidth × brushHeight pixels in the same row order,
                        // so index k is the same spot in the brush and the texture.
                        Color[] brushPixels =
                            _brush.GetPixels(realBrushOffsetX, realBrushOffsetY, brushWidth, brushHeight);

                        // 4) Apply brush colour
                        Color[] texPixels =
                            tex.GetPixels((int)brushCenter.x, (int)brushCenter.y, brushWidth, brushHeight);

                        for (int k = 0; k < texPixels.Length; k++)
                        {
                            // Brushing only lowers a pixel's alpha toward the brush's alpha; it
                            // never raises it.
                            if (texPixels[k].a > brushPixels[k].a)
                            {
                                texPixels[k] = new Color(texPixels[k].r, texPixels[k].g, texPixels[k].b,
                                    brushPixels[k].a);
                                // Each cleared pixel adds 1.05 / _numPixels. With 10 000 counted
                                // pixels that is 0.000105 each, so about 9 524 clearings, roughly
                                // 95 % of the counted pixels, sum to 1. A cleared pixel has alpha
                                // 0 and cannot score again.
                                if (texPixels[k].a < _alphaToAccept)
                                {
                                    _minigameCleanPawPrints.AddCleanPoints(1.05f / _numPixels);
                                    texPixels[k] = Color.clear;
                                }
                            }
                        }

                        // 5) Copy altered pixels to texture
                        tex.SetPixels((int)brushCenter.x, (int)brushCenter.y, brushWidth, brushHeight, texPixels);
                    }
                }

                // Applies all of this event's stamps to the texture in one upload per image.
                tex.Apply();
                // These throttles sit inside the per-image loop. Once a cooldown resets, the later
                // images in the same event find it below the timeout, so each event plays at most
                // one burst and one sound.
                if (_scrubParticleCooldown >= ScrubParticleTimeout)
                {
                    _scrubParticleCooldown = 0f;
                    var positionConvert =
                        _mainCam.ScreenToWorldPoint(new Vector3(data.position.x, data.position.y));
                    _cleanFeedback.transform.position = new Vector3(positionConvert.x, positionConvert.y);
                    // This keeps the world x and y just set and places the particles at local z
                    // −10.
                    _cleanFeedback.transform.localPosition = new Vector3(
                        _cleanFeedback.transform.localPosition.x,
                        _cleanFeedback.transform.localPosition.y, -10);
                    _cleanFeedback.Play();
                }

                if (_scrubAudioCooldown >= ScrubAudioTimeout)
                {
                    _scrubAudioCooldown = 0f;
                    _audioManager.PlaySFX(AudioEvent.Scrubbing);
                }
            }
        }

        /// <summary>
        /// Tweens every mess image's alpha to 0 over the given seconds, hiding whatever is still
        /// uncleaned.
        /// </summary>
        public void FadeOutRemainingMess(float overSeconds)
        {
            foreach (var maskImage in _maskImages)
            {
                maskImage.DOFade(0, overSeconds);
            }
        }
    }
}
