/*
 * The byte-level counterpart of the character escape decoder. The string becomes bytes via
 * OZString.ToByteArray, backslash and three-digit octal escapes are resolved byte by byte, and the
 * result is decoded with Encoding.Default. An extra state, -2, marks that the previous byte was
 * one of those listed in the first case group. The byte after it is copied unchanged, so a
 * backslash, quote or digit in that position never starts or ends an escape.
 */
using System.Text;

class JapaneseStrConstDecoder : zmjZ
{
    public virtual string DecodeStrConst(string _str)
    {
        // The states are -2 after a listed byte, -1 for plain bytes, 0 after a backslash, and 1
        // and 2 after that many octal digits.
        int state = -1;
        byte octal = 63;
        int count = 0;
        byte[] source = oz.util.OZString.ToByteArray(_str);
        // The buffer is the same length as the input: no escape emits more bytes than it consumes,
        // so count cannot pass source.Length.
        byte[] result = new byte[source.Length];
        for (int i = 0; i < source.Length; i++)
        {
            switch (source[i])
            {
                case 129:
                case 131:
                case 132:
                case 135:
                case 137:
                case 138:
                case 139:
                case 140:
                case 141:
                case 142:
                case 143:
                case 144:
                case 145:
                case 146:
                case 147:
                case 148:
                case 149:
                case 150:
                case 151:
                case 152:
                case 153:
                case 154:
                case 155:
                case 156:
                case 157:
                case 158:
                case 159:
                case 224:
                case 225:
                case 226:
                case 227:
                case 228:
                case 229:
                case 230:
                case 231:
                case 232:
                case 233:
                case 234:
                case 237:
                case 238:
                    {
                        // This case is matched before the state is looked at, so a listed byte
                        // that follows another listed byte also sets -2 and protects the byte
                        // after it.
                        result[count++] = source[i];
                        state = -2;
                        // Every case ends in continue so that the shared block below only handles
                        // bytes no case lists; a new case must do the same.
                        continue;
                    }
                // Byte 34 is the double quote. After a backslash it becomes a lone quote, after
                // one or two digits it follows the partial octal value, and otherwise it is
                // copied.
                case 34:
                    {
                        if (state != -2)
                        {
                            if (state != -1)
                            {
                                if (state != 0)
                                {
                                    if (state == 1 || state == 2)
                                    {
                                        result[count++] = octal;
                                        result[count++] = source[i];
                                    }
                                }
                                else
                                {
                                    result[count++] = 34;
                                }
                            }
                            else
                            {
                                result[count++] = source[i];
                            }
                        }
                        else
                        {
                            result[count++] = source[i];
                        }
                        // A quote always returns the machine to plain state, closing any pending
                        // escape.
                        state = -1;
                        continue;
                    }
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                    {
                        switch (state)
                        {
                            // A digit right after a listed byte is copied as data and ends the
                            // protection.
                            case -2:
                                result[count++] = source[i];
                                state = -1;
                                break;
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                // Digit bytes 48 to 57 build the value as in the char version:
                                // \101 gives 64 + 0 + 1 = 65.
                                octal = (byte)((source[i] - 48) * 64);
                                state = 1;
                                break;
                            case 1:
                                // The second digit adds 8 times its value; the third adds its own
                                // value and emits the finished byte.
                                octal += (byte)((source[i] - 48) * 8);
                                state = 2;
                                break;
                            case 2:
                                octal += (byte)(source[i] - 48);
                                result[count++] = octal;
                                state = -1;
                                break;
                        }
                        continue;
                    }
                // Byte 92 is the backslash and follows the same transitions as in the char
                // decoder, except that after a listed byte it is copied as data instead of opening
                // an escape.
                case 92:
                    {
                        switch (state)
                        {
                            case -2:
                                result[count++] = source[i];
                                state = -1;
                                break;
                            case -1:
                                state = 0;
                                break;
                            case 0:
                                result[count++] = 92;
                                state = -1;
                                break;
                            case 1:
                            case 2:
                                result[count++] = octal;
                                state = 0;
                                break;
                        }
                        continue;
                    }
                // Bytes 114, 110 and 116 are r, n and t; after a backslash they become 13, 10 and
                // 9, the carriage return, line feed and tab.
                case 114:
                    {
                        switch (state)
                        {
                            case -2:
                                result[count++] = source[i];
                                state = -1;
                                break;
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = 13;
                                break;
                            case 1:
                            case 2:
                            case 3:
                                result[count++] = octal;
                                break;
                        }
                        // The r case always returns to plain state; after a listed byte, r is
                        // copied as data.
                        state = -1;
                        continue;
                    }
                case 110:
                    {
                        switch (state)
                        {
                            case -2:
                                result[count++] = source[i];
                                state = -1;
                                break;
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = 10;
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
                case 116:
                    {
                        switch (state)
                        {
                            case -2:
                                result[count++] = source[i];
                                state = -1;
                                break;
                            case -1:
                                result[count++] = source[i];
                                break;
                            case 0:
                                result[count++] = 9;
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
            }
            if (state != -2)
            {
                if (state != -1)
                {
                    if (state != 0)
                    {
                        if (state == 1 || state == 2)
                        {
                            result[count++] = octal;
                        }
                    }
                    else
                    {
                        // A backslash followed by an unlisted byte is not an escape, so the
                        // backslash is written back before the byte.
                        result[count++] = 92;
                        result[count++] = source[i];
                    }
                }
                else
                {
                    result[count++] = source[i];
                }
            }
            else
            {
                result[count++] = source[i];
            }
            state = -1;
        }
        // Only the filled prefix is decoded, with the same default encoding that ByteSubstrNode
        // uses.
        return Encoding.Default.GetString(result, 0, count);
    }
}
