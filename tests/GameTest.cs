using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh run of the game through the example host, on a fresh persistent data folder, with what it prints kept.</summary>
public abstract class GameTest : IDisposable
{
    private static readonly TextWriter console = Console.Out;
    private readonly StringWriter printed = new StringWriter();
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "wordfit-test-" + Guid.NewGuid().ToString("N"));
    protected WordfitHost host;

    protected GameTest()
    {
        Console.SetOut(printed);
        UnityEngine.Random.InitState(5);
        host = new WordfitHost(folder);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(folder, true);
    }

    /// <summary>A new run of the game on the same data.</summary>
    protected void Restart() { host = new WordfitHost(folder); }

    protected static WordfitGameManager Game { get { return WordfitGameManager.INSTANCE; } }
    protected static WordfitCurrentMatch Match { get { return Game.currentMatch; } }
    protected static WordfitMatchUIScript MatchUI { get { return Find<WordfitMatchUIScript>(); } }
    protected string Printed { get { return printed.ToString(); } }
    protected void ForgetPrinted() { printed.GetStringBuilder().Clear(); }

    protected static T Find<T>(string name = null) where T : Component
    {
        return Engine.LiveComponents().OfType<T>().FirstOrDefault(c => name == null || c.name == name);
    }

    protected static bool Shown(string name) { return GameObject.Find(name) != null; }
    protected static string TextOf(string name) { return Find<Text>(name).text; }
    protected static string Label(string button) { return GameObject.Find(button).GetComponentInChildren<Text>().text; }

    protected void OpenBoard(string difficulty, int position)
    {
        host.Click("Button" + difficulty);
        host.Click("BoardElem_" + position);
        // The bar and the banner settle in the first second.
        host.Frames(30);
    }

    protected void Tap(Vector2 point)
    {
        host.Touch(TouchPhase.Began, point.x, point.y);
        host.Touch(TouchPhase.Ended, point.x, point.y);
        host.Frames(1);
    }

    protected static Vector2 Square(int line, int col)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(Match.ConvertGridColToWorldX(col), Match.ConvertGridLineToWorldY(line)));
    }

    /// <summary>A square of the slot, one that no other slot crosses where there is one.</summary>
    protected static Vector2 SquareOf(int slot)
    {
        WordfitGridSlot s = Match.gridSlots[slot];
        int best = Enumerable.Range(0, s.wordSize).OrderBy(i => MatchUI.GetWorldGridSquare(Line(s, i), Col(s, i)).GetCountOfWordsThatPassesHere()).First();
        return Square(Line(s, best), Col(s, best));
    }

    protected static int Line(WordfitGridSlot s, int i) { return s.isHoriz ? s.startLine : s.startLine + i; }
    protected static int Col(WordfitGridSlot s, int i) { return s.isHoriz ? s.startCol + i : s.startCol; }

    /// <summary>The word on the bar, where a touch reaches it, or null when it is not there.</summary>
    protected static Vector2? OnBar(int wordIndex)
    {
        WordfitWordOnPanel word = Engine.LiveComponents().OfType<WordfitWordOnPanel>().FirstOrDefault(w => w.wordIndex == wordIndex && w.transform.parent != null && w.transform.parent.name.StartsWith("WordsSize"));
        if (word == null) return null;
        return word.transform.position;
    }

    protected void SelectSlot(int slot)
    {
        for (int i = 0; i < 2 && MatchUI.currentClickedSlotIndex != slot; i++) Tap(SquareOf(slot));
        host.Frames(1);
    }

    /// <summary>Places the slot's word as a player does: taps the slot, then the word on the bar.</summary>
    protected void Place(int slot)
    {
        SelectSlot(slot);
        Vector2? word = OnBar(slot);
        if (word.HasValue) Tap(word.Value);
    }

    /// <summary>Places every word, then waits until the board list has shown the finished board's star.</summary>
    protected void FinishBoard()
    {
        for (int slot = 0; slot < Match.numWords; slot++)
        {
            if (Match.placedWords[slot] == null) Place(slot);
        }
        host.Frames(30 * 10);
    }
}
