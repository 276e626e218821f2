/*
 * An empty UIBehaviour subclass that declares no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI {
	public class CatSelectionPanel : UIBehaviour {

        
	}

}
