/*
 * Word-length filters from three to eight letters, plus one for all sizes.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitFilterType {
	SIZE_3,
	SIZE_4,
	SIZE_5,
	SIZE_6,
	SIZE_7,
	SIZE_8,
	SIZE_ALL
}
