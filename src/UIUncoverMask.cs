/*
 * Caches this GameObject's Mask on Awake and logs it, then logs each mouse-down.
 */
using UnityEngine;
using UnityEngine.UI;



public class UIUncoverMask : MonoBehaviour
{
    private Mask _mask;



    private void Awake()
    {
        this._mask = this.GetComponent<Mask>();
        Debug.Log(this._mask);
    }

    private void OnMouseDown()
    {
        Debug.Log("Mouse down");
    }
}
