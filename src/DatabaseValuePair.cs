/*
 * Collects column-name and value pairs and renders them as two comma-separated lists: one of
 * names, and one of literal values with text quoted. Both lists walk the same dictionary's
 * enumerator, so the n-th name matches the n-th value as long as no put runs between the two
 * calls.
 */
using System;
using System.Collections.Generic;

// ----------------------------------------------------------------------

public class DatabaseValuePair {
	private Dictionary<string, System.Object> mValues;

	public DatabaseValuePair() {
		this.mValues =  new Dictionary<string, System.Object> (8);
	}

	// ----------

	public void put(string colName, int value) {
		// Add throws on a repeated column name, so each column can be put only once.
		this.mValues.Add(colName, value);
    }

	// ----------

	public void put(string colName, string value) {
		this.mValues.Add(colName, value);
	}

	// ----------

	public void put(string colName, float value) {
		this.mValues.Add(colName, value);
	}

	// ----------

	public string getColumns() {
		int numberElems = mValues.Count;
		Dictionary<string, System.Object>.Enumerator refCurElem = mValues.GetEnumerator ();

		string ret = string.Empty;

		for (int i = 0; i < numberElems; ++i) {
			refCurElem.MoveNext ();
			KeyValuePair<string, System.Object> currentKeyVal = refCurElem.Current;

			ret += currentKeyVal.Key;
			// The separator goes after every element but the last, so puts of "a" then "b" give "a
			// , b", and an empty pair gives an empty string.
			if (i < numberElems - 1) {
				ret += " , ";
			}
		}

		return ret;
	}

	// ----------

	public string getValues() {
		int numberElems = mValues.Count;
		Dictionary<string, System.Object>.Enumerator refCurElem = mValues.GetEnumerator ();

		string ret = string.Empty;

		for (int i = 0; i < numberElems; ++i) {
			refCurElem.MoveNext ();
			KeyValuePair<string, System.Object> currentKeyVal = refCurElem.Current;

			// Suporta tanto Int (inclui boolean representation) quanto Floats quando a chamada for getValues()
			System.Object unknownVal = currentKeyVal.Value;
			// Numbers are written with the invariant culture, so a float keeps its '.' and the
			// comma-separated list keeps one value a column.
			string refString = Convert.ToString(unknownVal, System.Globalization.CultureInfo.InvariantCulture);

			bool isStringType = unknownVal is String;
			if (isStringType) {
				// Text is wrapped in single quotes with inner quotes doubled, so it's becomes
				// 'it''s'; numbers stay bare.
				refString = "'" + (unknownVal.ToString().Replace("'", "''")) + "'";
			}

			ret += refString;

			if (i < numberElems - 1) {
				ret += " , ";
			}
		}

		return ret;
	}
}
