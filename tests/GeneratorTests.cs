/*
 * Tests of the board generator scene. Each test loads the scene through host commands, sets
 * difficulty, play mode and language, and then either clicks the generator's buttons or calls the
 * generator directly. The checks cover the boards drawn on screen, the header and word files a
 * batch writes, and the crossword layout of a raw board. The layout check copies the board's
 * letters into a grid with a one-square border.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeneratorTests : GameTest
{
    /// <summary>
    /// Loads the generator scene first, then sets the three choices with host "set" commands. It
    /// returns the first live generator script, which is the one that scene created.
    /// </summary>
    private WordfitBoardGenScript OpenGenerator(string difficulty, string playMode = "WORDS", string language = "EN")
    {
        host.Run("load SceneBoardGen");
        host.Run("set selectedDiffType " + difficulty);
        host.Run("set selectedPlayMode " + playMode);
        host.Run("set selectedLangType " + language);
        return Find<WordfitBoardGenScript>();
    }

    [Fact]
    public void OneBoardIsGeneratedOnScreen()
    {
        WordfitBoardGenScript generator = OpenGenerator("MEDIUM", "SYMBOLS");
        host.Click("ButtonGenerateBoard");
        host.Run("set selectedPlayMode WORDS");
        host.Click("ButtonGenerateBoard");

        // A medium board has 12 lines. At least 20 * 3 = 60 squares are drawn, and exactly one
        // square shows its link hint mark.
        Assert.Equal(12, generator.lastGenLines);
        Assert.True(Engine.LiveComponents().OfType<WordfitBoardGenSquare>().Count() >= 20 * 3);
        Assert.Single(Engine.LiveComponents().OfType<WordfitBoardGenSquare>().Where(q => q.linkHintMark.activeSelf));
        // The symbol board before leaves the real dictionary to the words board.
        HashSet<string> english = new HashSet<string>(((TextAsset)Resources.Load("words_en")).text.Split('\n'));
        // Every word in the generator's dictionary must be a whole line of the English word list,
        // split on '\n'.
        Assert.All(generator.dictionaryWordsBySize.SelectMany(size => size), word => Assert.Contains(word, english));
    }

    [Fact]
    public void ABatchIsWrittenInTheFormatTheGameReads()
    {
        OpenGenerator("HARD", "SYMBOLS");
        host.Run("set batchNumBoardsToGenerate 3");
        host.Run("set startingBoardNum 4");
        host.Click("ButtonGenerateBatch");

        // Both files are named after difficulty, mode and language in lower case. Each header line
        // is split on ';', and its fourth field is the board number, so startingBoardNum 4 with
        // three boards gives 4, 5 and 6.
        string[] headers = File.ReadAllLines(Path.Combine(folder, "boardheader_hard_symbols_en_1.txt"));
        string[] words = File.ReadAllLines(Path.Combine(folder, "boardwords_hard_symbols_en_1.txt"));
        Assert.Equal(new[] { "4", "5", "6" }, headers.Select(h => h.Split(';')[3]).ToArray());
        foreach (string header in headers)
        {
            string[] h = header.Split(';');
            Assert.Equal("HARD;SYMBOLS;EN", string.Join(";", h.Take(3)));
            // The hard word limits, with no board shown before.
            Assert.InRange(int.Parse(h[6]), 35, 400);
            Assert.NotEqual("LETTER", h[7]);
            // The key is the first four header fields plus ';', for example "HARD;SYMBOLS;EN;4;".
            // Because of the trailing ';', lines of a board 40 would not match it. Header field 6
            // must equal the number of word lines for that board.
            string key = string.Join(";", h.Take(4)) + ";";
            Assert.Equal(int.Parse(h[6]), words.Count(w => w.StartsWith(key)));
        }
        // Every word line has ten ';' fields, and its sixth field is 3 to 5 characters long.
        Assert.All(words, w => Assert.Equal(10, w.Split(';').Length));
        Assert.All(words, w => Assert.InRange(w.Split(';')[5].Length, 3, 5));
    }

    /// <summary>The crossword rules the game's grid needs, on boards of every difficulty.</summary>
    [Theory]
    [InlineData("EASY", "EN")]
    [InlineData("INSANE", "FR")]
    public void GeneratedBoardsKeepTheCrosswordRules(string difficulty, string language)
    {
        WordfitBoardGenScript generator = OpenGenerator(difficulty, "WORDS", language);
        host.Click("ButtonGenerateBoard");
        // The generator's callers try again when a board falls short of its words.
        List<WordfitRawBoardWord> board = null;
        // A null result means no board came out of that try, so the loop tries again, up to ten
        // times.
        for (int tries = 0; tries < 10 && board == null; tries++) board = new WordfitBoardGenSingleBoard(generator).GenerateBoardWords(WordfitBoardSymbolType.LETTER, 7);
        Assert.NotNull(board);

        Assert.InRange(board.Count, generator.minWords, 400);
        // Word ids run 1, 2, ... in order with no gaps. The words stay distinct once accents are
        // removed, and the number of words with a hint index of 0 or more equals numHints.
        Assert.Equal(Enumerable.Range(1, board.Count), board.Select(w => w.wordId));
        Assert.Equal(board.Count, board.Select(w => WordfitUtil.RemoveAccentsDiacritics(w.wordText)).Distinct().Count());
        Assert.Equal(generator.numHints, board.Count(w => w.hintIndex >= 0));
        char[,] grid = new char[generator.numLines + 2, generator.numCols + 2];
        int[,] count = new int[generator.numLines + 2, generator.numCols + 2];
        foreach (WordfitRawBoardWord word in board)
        {
            Assert.InRange(word.wordText.Length, generator.minWordSize, generator.maxWordSize);
            string letters = WordfitUtil.RemoveAccentsDiacritics(word.wordText);
            for (int i = 0; i < letters.Length; i++)
            {
                int line = 1 + (word.isHoriz ? word.startLine : word.startLine + i), col = 1 + (word.isHoriz ? word.startCol + i : word.startCol);
                Assert.InRange(line, 1, generator.numLines);
                Assert.InRange(col, 1, generator.numCols);
                // Words that cross must agree on the shared letter, compared without accents.
                Assert.True(grid[line, col] == '\0' || grid[line, col] == letters[i]);
                grid[line, col] = letters[i];
                count[line, col]++;
            }
        }
        foreach (WordfitRawBoardWord word in board)
        {
            // A horizontal word gets dl 0 and dc 1, and a vertical word gets dl 1 and dc 0. The
            // square just before a word and the square just after it must both be empty.
            int dl = word.isHoriz ? 0 : 1, dc = 1 - dl, line = 1 + word.startLine, col = 1 + word.startCol;
            Assert.Equal('\0', grid[line - dl, col - dc]);
            Assert.Equal('\0', grid[line + dl * word.wordSize, col + dc * word.wordSize]);
            for (int i = 0; i < word.wordSize; i++)
            {
                int l = line + dl * i, c = col + dc * i;
                // A square used by only one word must have empty neighbours across that word's
                // direction. For a horizontal word, that means the squares above and below, so
                // parallel words never touch side by side.
                if (count[l, c] == 1) Assert.True(grid[l + dc, c + dl] == '\0' && grid[l - dc, c - dl] == '\0');
            }
        }
    }
}
