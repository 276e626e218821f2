using UnityEngine;
using Zenject;

namespace CatCafe.Behaviours.EntityGroups
{
    /// <summary>
    /// Marker component so the hints root can be injected by type.
    /// </summary>
    public class HintsRoot : MonoBehaviour
    {
    }
}
