/*
 * States of a drag: none, the top words panel, or a single word.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitDragMode {
	NOT_DRAGGING,
	DRAGGING_TOP_WORDS_PANEL,
	DRAGGING_SINGLE_WORD
}
