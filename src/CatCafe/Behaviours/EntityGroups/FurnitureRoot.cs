/*
 * Plain MonoBehaviour marker used as a root for furniture objects.
 */
using UnityEngine;

namespace CatCafe.Behaviours.EntityGroups
{
    public class FurnitureRoot : MonoBehaviour
    {

    }
}
