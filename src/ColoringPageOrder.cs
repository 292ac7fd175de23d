/*
 * Holds one static string array, shared by every reader, with one entry.
 */
using UnityEngine;

public class ColoringPageOrder : MonoBehaviour {
	
	public static string[] sortedColoringPages = new string[]{"aFast-Cars_1"};
}
