/*
 * Keeps a fixed order of stamp names: star, heart, flower.
 */
using UnityEngine;

public class Stamporder : MonoBehaviour {

	public static string[] sortedStamps = new string[]{"star", "heart", "flower"};
}
