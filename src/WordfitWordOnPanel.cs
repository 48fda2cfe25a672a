/*
 * Shows one top-panel word in one of three ways, chosen by the current match's board symbol type:
 * as text, as digits, or as a row of sprite images built from per-letter indices. SetWordContents
 * stores the UI script reference before rendering, because the symbol path calls
 * GetSpriteForLetter on it. Letters are turned into indices by subtracting 65, so 'A' is index 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Represents a word on the top panel. Grid slots might hold a reference of it.
public class WordfitWordOnPanel : MonoBehaviour {
    public WordfitMatchUIScript linkMatchUI;
    public GameObject linkGroupForSymbols;
    public int wordIndex;

    public void SetWordContents(int wordIndex, string wordTextAccented, WordfitMatchUIScript refWordUI) {
        linkMatchUI = refWordUI;
        this.wordIndex = wordIndex;
        AddConvertedWordToElement(wordTextAccented, WordfitGameManager.INSTANCE.currentMatch.boardSymbolType);
    }

    private void AddConvertedWordToElement(string originalWordText, WordfitBoardSymbolType boardSymbolType) {
        if (boardSymbolType == WordfitBoardSymbolType.LETTER) {
            GetComponentInChildren<Text>().text = originalWordText;
            GetComponentInChildren<Text>().enabled = true;
            linkGroupForSymbols.SetActive(false);
            return;
        }

        // Convert each letter to a digit: substract 65, add 48.
        if (boardSymbolType == WordfitBoardSymbolType.NUMBER) {
            char[] changedNumber = originalWordText.ToCharArray();
            for (int i = 0; i < originalWordText.Length; ++i) {
                // For example 'C' (67) gives index 2, and 48 + 2 is the char '2'.
                int originalVal = originalWordText[i] - 65;
                changedNumber[i] = (char) (48 + originalVal);
            }
            GetComponentInChildren<Text>().text = new string(changedNumber);
            GetComponentInChildren<Text>().enabled = true;
            linkGroupForSymbols.SetActive(false);
            return;
        }

        // Disable inner letter text, enable image element.
        GetComponentInChildren<Text>().enabled = false;
        linkGroupForSymbols.SetActive(true);

        // Remove all children from images group.
        List<GameObject> transformChildList = new List<GameObject>();
        // Children are copied to a list first so that the group's transform is not changed while
        // it is being enumerated.
        foreach (Transform child in linkGroupForSymbols.transform) {
            transformChildList.Add(child.gameObject);
        }
        // Remove child elements.
        transformChildList.ForEach(child => Destroy(child));
        // Destroy only takes effect later in the frame, so detaching now keeps the old images from
        // sitting alongside the new ones.
        linkGroupForSymbols.transform.DetachChildren();

        // Create sprites, add to group.
        for (int i = 0; i < originalWordText.Length; ++i) {
            int originalVal = originalWordText[i] - 65;
            // False goes where grid squares pass their hint flag.
            Sprite spriteForThis = linkMatchUI.GetSpriteForLetter(originalVal, false, boardSymbolType);
            GameObject newLetterImage = new GameObject();
            newLetterImage.name = "Symbol_" + wordIndex + "_" + i;
            newLetterImage.AddComponent<Image>();
            newLetterImage.GetComponent<Image>().preserveAspect = true;
            newLetterImage.GetComponent<Image>().sprite = spriteForThis;
            // Symbol images are kept out of UI raycasts.
            newLetterImage.GetComponent<Image>().raycastTarget = false;
            newLetterImage.transform.SetParent(linkGroupForSymbols.transform);
            // SetParent keeps world scale by default, so the local scale is reset to 1 after
            // parenting.
            newLetterImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    public void SetBeingDragged() {
        // Only enables the outline; nothing here turns it off again.
        GetComponent<Outline>().enabled = true;
    }
}
