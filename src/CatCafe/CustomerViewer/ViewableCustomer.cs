/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace CatCafe.CustomerViewer
{
    public class ViewableCustomer : MonoBehaviour
    {

    }
}
