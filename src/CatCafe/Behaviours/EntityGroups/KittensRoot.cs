/*
 * Empty MonoBehaviour subclass with a public constructor that runs no code.
 */
using UnityEngine;

namespace CatCafe.Behaviours.EntityGroups
{
	public class KittensRoot : MonoBehaviour
	{
		public KittensRoot()
		{

		}
	}
}
