using CatCafe.AI;
using UnityEngine;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// CustomerInteractionZone.
    /// </summary>
    public class CustomerInteractionZone : MonoBehaviour
    {
        /// <summary>
        /// The customer AI.
        /// </summary>
        CustomerAI _customerAI;

        /// <summary>
        /// Start.
        /// </summary>
        void Start()
        {
            // Requires a CustomerBehaviour in a parent whose AI is a CustomerAI; otherwise the
            // cast or lookup fails here.
            _customerAI = (CustomerAI)GetComponentInParent<CustomerBehaviour>().AI;
        }

        /// <summary>
        /// Called when [trigger enter 2d].
        /// </summary>
        /// <param name="collider">Collider.</param>
        void OnTriggerEnter2D(Collider2D collider)
        {
            // Only cats being dragged count; a collider tagged Cat without a CatBehaviour would
            // throw here.
            if(collider.CompareTag("Cat") &&  collider.GetComponent<CatBehaviour>().IsDragging)
            {
                _customerAI.DraggingCatEnteredBoundaries();
            }
        }
        /// <summary>
        /// Raises the trigger exit2 d event.
        /// </summary>
        /// <param name="collider">Collider.</param>
        void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.CompareTag("Cat") &&  collider.GetComponent<CatBehaviour>().IsDragging)
            {
                _customerAI.DraggingCatLeftBoundaries();
            }
        }
    }
}
