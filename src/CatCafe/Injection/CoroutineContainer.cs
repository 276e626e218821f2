/*
 * An empty MonoBehaviour; the global installer binds one instance of it, created on its own new
 * GameObject.
 */
using UnityEngine;

namespace CatCafe.Injection {
    public class CoroutineContainer : MonoBehaviour {
    }
}
