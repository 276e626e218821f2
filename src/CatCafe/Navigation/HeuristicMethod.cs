/*
 * Three heuristic choices: Manhattan 0, Diagonal 1 and NotImpl 2.
 */
using UnityEngine;
using CatCafe.Enums;

namespace CatCafe.Navigation {
	public enum HeuristicMethod { Manhattan, Diagonal, NotImpl }
}
