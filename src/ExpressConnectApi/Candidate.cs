/*
 * Splits delimited text into an ordered item list that can be walked with a cursor, searched,
 * extended, trimmed and joined back, and builds a Candidate from positional string fields.
 * CSVHelper shares one list and one cursor across its methods, and AddString and RemoveString
 * change the list without moving the cursor. CANDIDATE is filled by AddField calls in column
 * order, and CreateCandidate reads each column back by position.
 */
using System;

namespace ExpressConnectApi {
  internal class CSVHelper {
    /// <summary>
    /// Index of the next item GetNextIteratedItemString returns; it starts at zero and is not reset
    /// when items are added or removed.
    /// </summary>
    int _iterator;
    System.Collections.Generic.List<string> _csvItems = new System.Collections.Generic.List<string>();
    char _delimiter = '\t';

    /// <summary>
    /// The delimiter replaces the tab default before the first split and is used by every later
    /// split and by ToString().
    /// </summary>
    public CSVHelper(string csvString, char delimiter) {
      _delimiter = delimiter;
      AddString(csvString);
    }

    public int GetItemCount() {
      return _csvItems.Count;
    }

    /// <summary>
    /// An index at or past the end is clamped to the item count, so the next read returns null.
    /// </summary>
    public void SetIteratorIndex(int idx) {
      if (idx < _csvItems.Count) {
        _iterator = idx;
      } else {
        _iterator = _csvItems.Count;
      }
    }

    public string GetNextIteratedItemString() {
      if (_iterator < _csvItems.Count) {
        return _csvItems[_iterator++];
      } else {
        return null;
      }
    }

    public bool IsInCsv(string searchItem) {
      foreach (string item in _csvItems) {
        if (item == searchItem) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Each empty piece is stored as the text "null" so item positions survive; splitting "a\t\tb"
    /// on tabs gives a, null, b.
    /// </summary>
    public void AddString(string csvString) {
      string[] items = csvString.Split(_delimiter);
      foreach (string item in items) {
        if (item.Length > 0) {
          _csvItems.Add(item);
        } else {
          _csvItems.Add("null");
        }
      }
    }

    /// <summary>
    /// Empty pieces are skipped, and each other piece removes only its first match, so removing "x"
    /// from x, y, x leaves y, x.
    /// </summary>
    public void RemoveString(string csvString) {
      string[] items = csvString.Split(_delimiter);
      foreach (string item in items) {
        if (item.Length > 0) {
          int i = _csvItems.IndexOf(item);
          if (i >= 0) {
            _csvItems.RemoveAt(i);
          }
        }
      }
    }

    public override string ToString() {
      return String.Join(new string(_delimiter, 1), _csvItems.ToArray());
    }

    public string ToString(string separator) {
      return String.Join(separator, _csvItems.ToArray());
    }
  }

  class CANDIDATE {

    /// <summary>
    /// Fields in the order they were added; each getter reads a fixed position and returns null
    /// when the list is too short to reach it.
    /// </summary>
    System.Collections.Generic.List<string> _fields = new System.Collections.Generic.List<string>();

    internal void AddField(string str) {
      _fields.Add(str);
    }

    internal string GetSSID() {
      if (_fields.Count < 1) return null;
      return _fields[0];
    }

    internal string GetBSSID() {
      if (_fields.Count < 2) return null;
      return _fields[1];
    }

    internal string GetBAND() {
      if (_fields.Count < 3) return null;
      return _fields[2];
    }

    internal string GetSCORE() {
      if (_fields.Count < 4) return null;
      return _fields[3];
    }
    internal string GetLQ() {
      if (_fields.Count < 5) return null;
      return _fields[4];
    }
    internal string GetCAT() {
      if (_fields.Count < 6) return null;
      return _fields[5];
    }
    internal string GetAUTO() {
      if (_fields.Count < 7) return null;
      return _fields[6];
    }
    internal string GetSCANNED() {
      if (_fields.Count < 8) return null;
      return _fields[7];
    }
    /// <summary>
    /// TryParse leaves val at 0 on failure, so unparseable text is returned unchanged; only NaN,
    /// infinite or negative values become NA.
    /// </summary>
    internal string GetLOAD() {
      if (_fields.Count < 9) return null;
      double val;
      double.TryParse(_fields[8], out val);
      if (Double.IsNaN(val) || Double.IsInfinity(val) || val < 0) {
        return "NA";
      }
      return _fields[8];
    }

    internal string GetCHANEL() {
      if (_fields.Count < 10) return null;
      return _fields[9];
    }

    internal string GetClassStr() {
      if (_fields.Count < 11) return null;
      return _fields[10];
    }

    internal string GetSecurity() {
      if (_fields.Count < 12) return null;
      return _fields[11];
    }

    internal string GetMUMIMO() {
      if (_fields.Count < 13) return null;
      return _fields[12];
    }

    internal string GetChannelWidths() {
      if (_fields.Count < 14) return null;
      return _fields[13];
    }

    internal string GetCorporate() {
      if (_fields.Count < 15) return null;
      return _fields[14];
    }

    internal string GetCoInt() {
      if (_fields.Count < 16) return null;
      return _fields[15];
    }

    /// <summary>
    /// Arguments follow the getters' column order, so a record with fewer than sixteen fields
    /// passes null for each missing trailing value.
    /// </summary>
    public Candidate CreateCandidate() {
      return new Candidate(
                      GetSSID(),
                      GetBSSID(),
                      GetBAND(),
                      GetSCORE(),
                      GetLQ(),
                      GetCAT(),
                      GetAUTO(),
                      GetSCANNED(),
                      GetLOAD(),
                      GetCHANEL(),
                      GetClassStr(),
                      GetSecurity(),
                      GetMUMIMO(),
                      GetChannelWidths(),
                      GetCorporate(),
                      GetCoInt()
          );
    }
  }
}
