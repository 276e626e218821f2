/*
 * Declares an empty UIBehaviour component that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using DG.Tweening;

using CatCafe.Managers;

namespace CatCafe.UI.InputBlocking {
    public class CloseAllWindowsContainer : UIBehaviour { }
}
