using CatCafe.Behaviours.EntityGroups;
using UnityEngine;
using Zenject;

namespace CatCafe.Animators
{
    /// <summary>
    /// Hint whose visibility is driven by toggling every child MeshRenderer rather than the
    /// GameObject, so the object itself stays active.
    /// </summary>
    public class TapHint : HintBase
    {
        private MeshRenderer[] _renderers;
        private Transform _hintsRootTransform;

        [Inject]
        private void Initialize(HintsRoot hintsRoot)
        {
            _hintsRootTransform = hintsRoot.transform;
        }

        private void Awake()
        {
            // Renderers are cached once here, so children added later are not shown or hidden.
            _renderers = GetComponentsInChildren<MeshRenderer>();
            SetDisplayWidget(false);
        }

        protected override void SetDisplayWidget(bool active)
        {
            foreach (MeshRenderer renderer in _renderers)
            {
                renderer.enabled = active;
            }
        }

        public void ResetParent()
        {
            // Hints can be parented elsewhere while shown; this returns them under the shared
            // hints root.
            transform.SetParent(_hintsRootTransform);
        }
    }
}
