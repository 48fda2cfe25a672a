using UnityEngine;

// Square of the board generator's preview: shows one letter, and marks it when it is a hint.
public class WordfitBoardGenSquare : MonoBehaviour {

	public SpriteRenderer linkInnerLetter;
	public GameObject linkHintMark;
	public Sprite[] linkAtlasLetters;

	public void ResetSquare() {
		linkInnerLetter.sprite = null;
		linkHintMark.SetActive(false);
	}

	public void SetLetter(int elementId, bool isHint) {
		// 'A' is element 0.
		linkInnerLetter.sprite = linkAtlasLetters[elementId];
		linkHintMark.SetActive(isHint);
	}
}
