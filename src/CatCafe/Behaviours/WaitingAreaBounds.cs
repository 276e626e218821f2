/*
 * Declares a WorldBounds subtype with no members of its own.
 */
using UnityEngine;

namespace CatCafe.Behaviours
{
    public class WaitingAreaBounds : WorldBounds
    {
    }
}
