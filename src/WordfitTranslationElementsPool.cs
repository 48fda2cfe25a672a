/*
 * Exposes a public, Unity-serialized array of UI Text elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordfitTranslationElementsPool : MonoBehaviour {
	
	public Text[] translationElements;
}
