/// <summary>
/// Decodes escape sequences in a string constant with a small state machine. State -1 copies
/// characters, 0 follows a backslash, and 1 and 2 count the octal digits read so far. The backslash
/// escapes r, n, t, a double quote and a second backslash become their control or literal
/// characters, and three digits after a backslash form one character. Characters the switch does
/// not list fall through to the shared block after it.
/// </summary>
class DefaultStrConstDecoder : zmjZ
{
    public virtual string DecodeStrConst(string _str)
    {
        int state = -1;
        char octal = '?';
        int count = 0;
        char[] source = _str.ToCharArray();
        // The output never grows past the input, because each escape yields at most as many
        // characters as it consumed, so count stays within this buffer.
        char[] result = new char[source.Length + 1];
        for (int i = 0; i < source.Length; i++)
        {
            switch (source[i])
            {
                // A backslash either opens an escape, completes two backslashes as one, or emits a
                // pending partial octal value and opens a new escape.
                case '\\':
                    {
                        switch (state)
                        {
                            case -1:
                                state = 0;
                                break;
                            case 0:
                                result[count++] = '\\';
                                state = -1;
                                break;
                            case 1:
                            case 2:
                                result[count++] = octal;
                                state = 0;
                                break;
                        }
                        // Every listed case ends in continue, so the shared block after the switch
                        // only sees unlisted characters; a new case must do the same or its
                        // character is emitted twice.
                        continue;
                    }
                case 'r':
                    {
                        switch (state)
                        {
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = '\r';
                                break;
                            case 1:
                            case 2:
                            case 3:
                                result[count++] = octal;
                                break;
                        }
                        state = -1;
                        continue;
                    }
                // After one or two digits, n, t or a quote emits the partial octal value and then
                // the character itself, so \1n yields char 64 followed by n.
                case 'n':
                    {
                        switch (state)
                        {
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = '\n';
                                break;
                            case 1:
                            case 2:
                                result[count++] = octal;
                                result[count++] = source[i];
                                break;
                        }
                        state = -1;
                        continue;
                    }
                case 't':
                    {
                        switch (state)
                        {
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = '\t';
                                break;
                            case 1:
                            case 2:
                                result[count++] = octal;
                                result[count++] = source[i];
                                break;
                        }
                        state = -1;
                        continue;
                    }
                case '"':
                    {
                        switch (state)
                        {
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = '"';
                                break;
                            case 1:
                            case 2:
                                result[count++] = octal;
                                result[count++] = source[i];
                                break;
                        }
                        state = -1;
                        continue;
                    }
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    {
                        switch (state)
                        {
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                // Octal digits are weighted by position, so \101 gives 1*64 + 0*8
                                // + 1 = 65, the character A.
                                octal = (char)((source[i] - '0') * 64);
                                state = 1;
                                break;
                            case 1:
                                octal = (char)(octal + (char)((source[i] - '0') * 8));
                                state = 2;
                                break;
                            case 2:
                                octal = (char)(octal + (char)(source[i] - '0'));
                                // The third digit completes the escape: the character is emitted
                                // and plain copying resumes.
                                result[count++] = octal;
                                state = -1;
                                break;
                        }
                        continue;
                    }
            }
            // In plain text an unlisted character is copied as it is; after a lone backslash the
            // backslash is kept in front of it, so \q stays \q.
            switch (state)
            {
                case -1:
                    result[count++] = source[i];
                    break;
                case 0:
                    result[count++] = '\\';
                    result[count++] = source[i];
                    break;
                case 1:
                case 2:
                    result[count++] = octal;
                    break;
            }
            state = -1;
        }
        // Only the first count slots hold output; the rest of the buffer is dropped.
        return new string(result, 0, count);
    }
}
