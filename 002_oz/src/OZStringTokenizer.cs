/*
 * Splits a string into tokens separated by any character in a delimiter set, and can return each
 * delimiter as its own one-character token. HasMoreTokens skips delimiters and caches the next
 * start in _newPosition, and NextToken reuses it unless NextToken(string) has changed the
 * delimiters since. The enumerator members share this state, so MoveNext only checks for a token
 * and each read of Current consumes one.
 */
using System.Collections;

internal class OZStringTokenizer : IEnumerator, IEnumerable
{
    /// <summary>
    /// Index where the next scan starts; it is advanced only by NextToken.
    /// </summary>
    private int _currentPosition;
    /// <summary>
    /// Start found by HasMoreTokens, or -1 when there is none to reuse.
    /// </summary>
    private int _newPosition;
    private int _maxPosition;
    private string _str;
    private string _delimiters;
    private bool _returnDelims;
    private bool _delimsChanged;
    /// <summary>
    /// Largest delimiter character, used to pass over any higher character without searching the
    /// set.
    /// </summary>
    private char _maxDelimChar;

    private void SetMaxDelimChar()
    {
        if (_delimiters == null)
        {
            this._maxDelimChar = '\0';
            return;
        }
        char ch = '\0';
        for (int i = 0; i < this._delimiters.Length; i++)
        {
            char ch2 = this._delimiters[i];
            if (ch < ch2)
            {
                ch = ch2;
            }
        }
        this._maxDelimChar = ch;
    }

    public OZStringTokenizer(string str, string delim, bool returnDelims)
    {
        this._currentPosition = 0;
        this._newPosition = -1;
        this._delimsChanged = false;
        this._str = str;
        this._maxPosition = str.Length;
        this._delimiters = delim;
        this._returnDelims = returnDelims;
        this.SetMaxDelimChar();
    }

    public OZStringTokenizer(string str, string delim) : this(str, delim, false)
    {
    }

    public OZStringTokenizer(string str) : this(str, " \t\n\r\f", false)
    {
    }

    /// <summary>
    /// Skips nothing when delimiters are returned as tokens; throws when the delimiter set is null,
    /// for example after NextToken(null).
    /// </summary>
    private int skipDelimiters(int startPos)
    {
        if (_delimiters == null)
            throw new System.ArgumentNullException("Delimiter must not be null. ");
        int index = startPos;
        while (!this._returnDelims && (index < this._maxPosition))
        {
            char ch = this._str[index];
            if ((ch > this._maxDelimChar) || (this._delimiters.IndexOf(ch) < 0))
            {
                break;
            }
            index++;
        }
        return index;
    }

    /// <summary>
    /// Stops at the first delimiter. When delimiters are returned and the scan starts on one, that
    /// single character becomes the token. Example: "a,b" with "," gives "a", "," and "b". Callers
    /// pass only a start below the string length.
    /// </summary>
    private int scanToken(int startPos)
    {
        int index = startPos;
        while (index < this._maxPosition)
        {
            char ch = this._str[index];
            if ((ch <= this._maxDelimChar) && (this._delimiters.IndexOf(ch) >= 0))
            {
                break;
            }
            index++;
        }
        if (this._returnDelims && (startPos == index))
        {
            char ch2 = this._str[index];
            if ((ch2 <= this._maxDelimChar) && (this._delimiters.IndexOf(ch2) >= 0))
            {
                index++;
            }
        }
        return index;
    }

    public bool HasMoreTokens()
    {
        this._newPosition = skipDelimiters(this._currentPosition);
        return (this._newPosition < this._maxPosition);
    }

    /// <summary>
    /// Throws IndexOutOfRangeException when only delimiters, or nothing, remain.
    /// </summary>
    public string NextToken()
    {
        this._currentPosition = ((this._newPosition >= 0) && !this._delimsChanged) ? this._newPosition : skipDelimiters(this._currentPosition);
        this._delimsChanged = false;
        this._newPosition = -1;
        if (this._currentPosition >= this._maxPosition)
        {
            throw new System.IndexOutOfRangeException();
        }
        int startPos = this._currentPosition;
        this._currentPosition = scanToken(this._currentPosition);
        return this._str.Substring(startPos, this._currentPosition - startPos);
    }

    /// <summary>
    /// The new delimiters stay in effect for all later calls.
    /// </summary>
    public string NextToken(string delim)
    {
        this._delimiters = delim;
        this._delimsChanged = true;
        this.SetMaxDelimChar();
        return this.NextToken();
    }

    public bool HasMoreElements()
    {
        return this.HasMoreTokens();
    }

    public object NextElement()
    {
        return this.NextToken();
    }

    /// <summary>
    /// Counts from the current position without moving it. Example: "  a b " with the default
    /// delimiters gives 2.
    /// </summary>
    public int CountTokens()
    {
        int num = 0;
        int startPos = this._currentPosition;
        while (startPos < this._maxPosition)
        {
            startPos = skipDelimiters(startPos);
            if (startPos >= this._maxPosition)
            {
                break;
            }
            startPos = scanToken(startPos);
            num++;
        }
        return num;
    }

    #region IEnumerator implementation

    public void Reset()
    {
    }

    public object Current
    {
        get { return NextToken(); }
    }

    public bool MoveNext()
    {
        return HasMoreElements();
    }

    #endregion

    #region IEnumerable implementation

    public IEnumerator GetEnumerator()
    {
        return (this);
    }

    #endregion
}
