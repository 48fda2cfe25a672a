/*
 * Plain value pair of a board line and column, copied by value.
 */
using UnityEngine;

public struct WordfitBoardGenPosition {

	public int line, col;

	public WordfitBoardGenPosition(int line, int col){
		//constructor
		this.line = line;
		this.col = col;
	}

}
