/*
 * Listener with a single parameterless onDexLoaded callback.
 */
using UnityEngine;

namespace Helpshift {
	public interface IDexLoaderListener  
	{
		void onDexLoaded ();
	}
}
