/*
 * Loads static board definitions from two text resources per difficulty, mode and language: a
 * header file with one line per board, and a words file with one line per word. Lines are found by
 * a key prefix from BuildStaticBoardKey. CreateMatch joins the header, the word lines and any
 * saved progress from wordfitGame.databaseManager into wordfitGame.currentMatch. The two save
 * methods later write that match back through the same database manager. They split the work by
 * the match's finished flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WordfitSaveLoadManager
{
	
	private WordfitGameManager wordfitGame;
	
	public WordfitSaveLoadManager(WordfitGameManager wordfitGame)
	{
		this.wordfitGame = wordfitGame;
	}
	
	// ================================================= STATIC HEADER & WORDS
	
	public WordfitRawBoardHeader ReadBoardHeader(int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType)
	{
		// Null or an empty line both mean no header starts with this board's key.
		string headerLine = ReadBoardHeaderLineWithKey(boardDiff, playMode, langType, boardNum);
		if(headerLine == null || headerLine.Length == 0)
		{
			return null;//BOARD NOT FOUND
		}
		
		// The key fills segments 0 to 3, so the board's size data starts at index 4; int.Parse
		// throws on a non-numeric field and a line with fewer than eight segments throws on
		// indexing.
		string[] bhsegments = headerLine.Split(';');
		
		string strNumLines = bhsegments[4];
		string strNumCols = bhsegments[5];
		string strNumWords = bhsegments[6];
		string strSymbolType = bhsegments[7];
		
		int numLines = int.Parse(strNumLines);
		int numCols = int.Parse(strNumCols);
		int numWords = int.Parse(strNumWords);
		
		WordfitBoardSymbolType boardSymbolType = WordfitBoardSymbolTypeMethods.GetTypeFromCode(strSymbolType);		
		
		WordfitRawBoardHeader boardHeader = new WordfitRawBoardHeader(boardDiff, playMode, langType, boardNum, numLines, numCols, numWords, boardSymbolType);
		
		return boardHeader;
	}
	
	/// <summary>
	/// Key is "Diff;Mode;Lang;" plus "Num;" when boardNum is 0 or more, e.g.
	/// "EASY;WORDS;EN;12;". A negative boardNum leaves the number off, so the key matches every
	/// board of that kind.
	/// </summary>
	public static string BuildStaticBoardKey (int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType)
	{
		string boardKey = boardDiff.ToString()+";"+
							playMode.ToString()+";"+
							langType.ToString()+";";
		
		if(boardNum >= 0)
		{
			boardKey = boardKey + boardNum + ";";
		}
		
		return boardKey;
	}
	
	public List<WordfitRawBoardWord> ReadBoardCorrectWords(int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType)
	{
		List<string> boardLines = ReadBoardWordLinesWithKey(boardDiff, playMode, langType, boardNum);
		if(boardLines == null || boardLines.Count == 0)
		{
			Debug.Log("Board not found: "+boardNum);
			
			return null;//BOARD NOT FOUND
		}
		
		List<WordfitRawBoardWord> boardCorrectWords = new List<WordfitRawBoardWord>();
		
		// Word numbers are 1-based in file order, so the first matching line becomes word 1.
		for(int i = 0; i < boardLines.Count; ++i)
		{
			string[] bwsegments = boardLines[i].Split(';');
			
			string strCorrectWord = bwsegments[5];// bws[5] = string correct_word
			string strStartLine = bwsegments[6];// bws[6] = int start_line
			string strStartCol = bwsegments[7];// bws[7] = int start_col
			string strIsHoriz = bwsegments[8];// bws[8] = int isHoriz = (1 or 0)
			string strHintIndex = bwsegments[9];// bws[9] = int hintIndex
			
			int startLine = int.Parse(strStartLine);
			int startCol = int.Parse(strStartCol);
			// Any positive value counts as horizontal; 0 or a negative value is vertical.
			bool isHoriz = (int.Parse(strIsHoriz) > 0);
			int hintIndex = int.Parse(strHintIndex);
			
			boardCorrectWords.Add (new WordfitRawBoardWord(boardDiff, playMode, langType, boardNum, i+1, strCorrectWord, startLine, startCol, isHoriz, hintIndex));
		}
		
		return boardCorrectWords;
	}
	
	// ================================================= CURRENT MATCH
	
	public void CreateMatch(int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType)
	{
		// Only words boards exist per language; other modes always load the English data whatever
		// language was passed.
		if(boardPlayMode != WordfitPlayModeType.WORDS)
		{
			boardLangType = WordfitLanguageType.EN;//ENGLISH BY DEFAULT
		}
		
		WordfitRawBoardHeader boardHeader = ReadBoardHeader(boardNum, boardDiff, boardPlayMode, boardLangType);
		List<WordfitRawBoardWord> boardCorrectWords = ReadBoardCorrectWords(boardNum, boardDiff, boardPlayMode, boardLangType);
		// The header's word count must match the lines actually read, or the match is refused with
		// an exception.
		if(boardCorrectWords.Count != boardHeader.numWords)
		{
			Debug.Log("Bad number of words: "+
					"boardCorrectWords.Count["+boardCorrectWords.Count+"] "+
					"boardHeader.numWords["+boardHeader.numWords+"]");
			throw new Exception("CreateMatch - Bad number of words for match: "+
					boardDiff + " / "+boardNum);
		}
		
		WordfitGridSlot[] correctSlots = new WordfitGridSlot[boardHeader.numWords];
		string[] correctWords = new string[boardHeader.numWords];
		for(int i = 0; i < boardHeader.numWords; ++i)
		{
			correctSlots[i] = new WordfitGridSlot(boardCorrectWords[i].startLine,
									boardCorrectWords[i].startCol,
									boardCorrectWords[i].wordText,
									boardCorrectWords[i].isHoriz,
									boardCorrectWords[i].hintIndex);
			
			correctWords [i] = boardCorrectWords[i].wordText;
		}
				
		// Stays 0 when there is no save, which SaveFinishedCurrentMatch reads as no best time yet.
		int matchBestTime = 0;		
		
		WordfitRawBoardSave boardSaveData = ReadFullSaveData(boardNum,
											boardDiff, boardPlayMode, boardLangType, boardHeader.numWords);
		if(boardSaveData != null)
		{
			matchBestTime = boardSaveData.saveBestTime;
		}
			
		// The match must exist before LoadSaveDataIntoMatch is called on it, so it is built first
		// with the static data and the stored best time.
		wordfitGame.currentMatch = new WordfitCurrentMatch(
											boardHeader.boardNum, boardDiff, boardPlayMode,
											boardHeader.symbolType, boardLangType, matchBestTime,
											boardHeader.numLines, boardHeader.numCols,
											boardHeader.numWords, correctSlots, correctWords);
		
		if(boardSaveData == null)
		{
			return;//NO PREVIOUS SAVE TO RESTORE
		}
		
		wordfitGame.currentMatch.LoadSaveDataIntoMatch(boardSaveData.placedWords, boardSaveData.saveCurrentTime);
	}
	
	// ================================================
	
	private List<string> ReadBoardWordLinesWithKey (WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType, int boardNum)
	{
		List<string> boardLines = new List<string>();
		
		string boardKey = BuildStaticBoardKey(boardNum, boardDiff, playMode, langType);
		int keyLength = boardKey.Length;
		
		TextAsset boardsAsset = Resources.Load(GetBoardFilenameForKey(false, boardDiff, playMode, langType)) as TextAsset;
		string[] lines = boardsAsset.text.Split('\n');
		
		// A board's word lines must be contiguous: reading stops at the first long-enough,
		// non-matching line after a match, while short lines are skipped without ending the run.
		for(int i = 0; i < lines.Length; ++i)
		{
			// Strictly longer than the key, so Substring cannot run past the line's end and a line
			// holding only the key is ignored.
			if(lines[i].Length > keyLength)
			{
				// The key's trailing ';' keeps boards apart: key "EASY;WORDS;EN;1;" against a line
				// for board 12 compares with "EASY;WORDS;EN;12", which differs in the last
				// character.
				string lineKey =  lines[i].Substring(0, keyLength);

				if(lineKey.Equals(boardKey))//boardKey match!
				{
					boardLines.Add (lines[i]);
				}
				else if(boardLines.Count > 0)
				{					
					return boardLines;//FINISHED READING ALL LINES WITH THE BOARD KEY
				}
			}
		}
		
		return boardLines;
	}
	
	public static string GetBoardFilenameForKey(bool isHeader, WordfitDifficultyType diffType, WordfitPlayModeType playMode, WordfitLanguageType langType)
	{
		// Resource names are enum names lower-cased the invariant way, whatever the device's
		// language, e.g. "boardheader_easy_words_en".
		string resPathBoardHeaders = "boardheader_"+ diffType.ToString().ToLowerInvariant()
										+"_" + playMode.ToString().ToLowerInvariant()
										+"_" + langType.ToString().ToLowerInvariant();
		
		string resPathBoardWords = "boardwords_"+ diffType.ToString().ToLowerInvariant()
												+"_" + playMode.ToString().ToLowerInvariant()
												+"_" + langType.ToString().ToLowerInvariant();
		
		if(isHeader)
		{
			return resPathBoardHeaders;
		}
		else
		{
			return resPathBoardWords;
		}
	}
	
	private string ReadBoardHeaderLineWithKey (WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType, int boardNum)
	{
		string boardKey = BuildStaticBoardKey(boardNum, boardDiff, playMode, langType);
		int keyLength = boardKey.Length;
		
		string boardHeaderLine = null;
		
		TextAsset boardsAsset = Resources.Load(GetBoardFilenameForKey(true, boardDiff, playMode, langType)) as TextAsset;
		string[] lines = boardsAsset.text.Split('\n');
		
		for(int i = 0; i < lines.Length; ++i)
		{
			if(lines[i].Length > keyLength)
			{
				string lineKey =  lines[i].Substring(0, keyLength);

				if(lineKey.Equals(boardKey))//boardKey match!
				{
					// The first matching header wins; later lines with the same key are never
					// read.
					boardHeaderLine = lines[i];
					break;
				}
			}
		}
		
		return boardHeaderLine;
	}
	
	public int ReadCountOfBoards (WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType)
	{
		int boardCount = 0;
		
		// Passing -1 drops the number, so every header line with this difficulty, mode and
		// language prefix is counted, duplicates included.
		string boardKey = BuildStaticBoardKey(-1, boardDiff, playMode, langType);
		int keyLength = boardKey.Length;
		
		TextAsset boardsAsset = Resources.Load(GetBoardFilenameForKey(true, boardDiff, playMode, langType)) as TextAsset;
		string[] lines = boardsAsset.text.Split('\n');
		
		for(int i = 0; i < lines.Length; ++i)
		{
			if(lines[i].Length > keyLength)
			{
				string lineKey =  lines[i].Substring(0, keyLength);
				
				if(lineKey.Equals(boardKey))//boardKey match!
				{
					boardCount ++;
				}
			}
		}
		
		return boardCount;
	}
	
	public void SaveCurrentMatch ()
	{
		// Matches played for under 3 seconds are not saved. Finished matches are left to
		// SaveFinishedCurrentMatch.
		if(wordfitGame.currentMatch == null || wordfitGame.currentMatch.finished || wordfitGame.currentMatch.currentTimeSeconds < 3)
		{
			return;//NOTHING TO SAVE / ALREADY FINISHED
		}
		
		WordfitRawBoardSave boardSaveData = wordfitGame.currentMatch.BuildSaveData();
		wordfitGame.databaseManager.SaveMatchFromData(boardSaveData);
		
		return;
	}
	
	public void SaveFinishedCurrentMatch ()
	{
		if(wordfitGame.currentMatch == null || !wordfitGame.currentMatch.finished)
		{
			return;//NOTHING TO SAVE / ALREADY FINISHED
		}
		
		WordfitDifficultyType boardDiffType = wordfitGame.currentMatch.boardDiffType;
		WordfitPlayModeType boardPlayMode = wordfitGame.currentMatch.boardPlayMode;
		WordfitLanguageType boardLangType =	wordfitGame.currentMatch.boardLangType;
		int boardNumber = wordfitGame.currentMatch.boardNumber;
		
		// Holds numWords null entries, so the save record stores no placed words for a finished
		// board.
		string[] emptyData =
			new string[wordfitGame.currentMatch.numWords];
		
		int bestTimeToSave = (int)wordfitGame.currentMatch.currentTimeSeconds;
		// A stored best time below 1 means none. Example: best 90 and this run 120 keep 90; best 0
		// and this run 120 save 120.
		if(wordfitGame.currentMatch.bestTimeSeconds >= 1 && 
			wordfitGame.currentMatch.bestTimeSeconds < bestTimeToSave)
		{
			bestTimeToSave = wordfitGame.currentMatch.bestTimeSeconds;
		}
		
		// Passes 0 and the chosen best time alongside the empty word list.
		WordfitRawBoardSave boardSaveData =
			new WordfitRawBoardSave(boardDiffType, 
				boardPlayMode, boardLangType, boardNumber, 0, bestTimeToSave, emptyData);
		wordfitGame.databaseManager.SaveMatchFromData(boardSaveData);
		
		return;
	}
	
	// ================================================
	
	private WordfitRawBoardSave ReadFullSaveData (int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType, int numWords)
	{
		// Takes the word count so the database manager can size the placed-word data it returns.
		return wordfitGame.databaseManager.LoadMatchFullSaveRawData(
			boardNum, boardDiff, boardPlayMode, boardLangType, numWords);		
	}
	
	private WordfitRawBoardSave ReadHeaderOnlySaveData (int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType)
	{
		return wordfitGame.databaseManager.LoadMatchHeaderOnlyRawData(
			boardNum, boardDiff, boardPlayMode, boardLangType);
	}
}
