/*
 * Shows or hides a hint by enabling its MeshRenderer, and leaves an object without one untouched.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    public class HintBase : BehaviourWidget
    {
	protected override void SetDisplayWidget(bool active)
	{
            if (GetComponent<MeshRenderer>())
            {
                GetComponent<MeshRenderer>().enabled = active;
            }
        }
    }
}
