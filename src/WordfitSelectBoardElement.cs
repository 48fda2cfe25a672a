/*
 * Fills one board button on the board selection screen from its number, symbol type, play mode,
 * best time and ongoing-match flag, and forwards clicks to the controller object named
 * "SelectBoardUIController". SetContents must run before HandleClickedBoard, because the click
 * sends the boardNumber stored here. Background and pressed sprites come from the controller's
 * arrays, indexed by the play mode cast to int.
 */
using UnityEngine.UI;
using UnityEngine;

public class WordfitSelectBoardElement : MonoBehaviour
{
    public Text linkBoardNumber;
    public Image linkElementModeIcon;
    public Image linkStar;
    public Text linkTextBestTime;
    public Text linkTextContinue;
    public Text linkTextCategory;

    // Data
    public int boardNumber;
    public int bestTimeSeconds;
    public bool hasOngoingMatch;

    public void SetContents(int boardNumber, WordfitBoardSymbolType symbolType, WordfitPlayModeType playModeType, int bestTimeSeconds, bool hasOngoingMatch)
    {
        this.boardNumber = boardNumber;
        this.bestTimeSeconds = bestTimeSeconds;
        this.hasOngoingMatch = hasOngoingMatch;

        // The controller is looked up by object name on every call rather than cached.
        var selectBoardController =  GameObject.Find("SelectBoardUIController").GetComponent<WordfitSelectBoardUIController>();

        // Adjust button bg.
        GetComponent<Image>().sprite = (hasOngoingMatch) ? selectBoardController.linkBoardBookBkgOpen[(int) playModeType] : selectBoardController.linkBoardBookBkgClosed[(int) playModeType];

        // Pressed state.
        SpriteState spriteState;
        // A fresh SpriteState holds only the pressed sprite, so assigning it replaces all the
        // button's other state sprites with unset ones.
        spriteState = new SpriteState();
        spriteState.pressedSprite = (hasOngoingMatch) ? selectBoardController.linkBoardBookBkgOpenPressed[(int) playModeType] : selectBoardController.linkBoardBookBkgClosedPressed[(int) playModeType];
        GetComponent<Button>().spriteState = spriteState;

        // Contents.
        linkBoardNumber.text = "" + boardNumber;

        // Star
        linkStar.gameObject.SetActive( bestTimeSeconds >= 1);
        linkTextBestTime.text = "" + WordfitUtil.FormatMinutesSecondsString(bestTimeSeconds);
        // Zero seconds means no recorded time: star and time stay hidden, and the time is also
        // hidden while a match is ongoing.
        linkTextBestTime.gameObject.SetActive(bestTimeSeconds >= 1 && !hasOngoingMatch);
        linkTextContinue.gameObject.SetActive(hasOngoingMatch);

        // Category text. Show only for symbol boards without an ongoing match
        linkTextCategory.text = WordfitGameManager.INSTANCE.translationManager.GetSymbolGroupTypeName(symbolType);
        // The category text is set for every board but only shown in SYMBOLS mode without an
        // ongoing match.
        linkTextCategory.gameObject.SetActive(!hasOngoingMatch && playModeType == WordfitPlayModeType.SYMBOLS);
    }

    public void HandleClickedBoard() {
        var selectBoardController =  GameObject.Find("SelectBoardUIController").GetComponent<WordfitSelectBoardUIController>();
        selectBoardController.HandleClickedBoard(this.boardNumber);
    }
}
