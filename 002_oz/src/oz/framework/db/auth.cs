/*
 * Turns a string, or an id and password joined by a delimiter, into text made of letters, and back
 * again. Each byte of the string's byte form is XORed with a mask that grows by one per position.
 * The result is written as two characters: the low nibble offset from 'D' and the high nibble
 * offset from 'a'. Decoding reads the pairs back and repeats the same XOR. The public pair uses
 * the STX delimiter, and the internal overloads take any delimiter or none.
 */
using System;
using System.Text;

using oz.util;

namespace oz.framework.db
{
    /// <summary>
    /// ID&Password 문자열의 암호화/복호화 처리를 담당하는 클래스
    /// RDBM 과 OZ 간 인증 수행과정에서 사용된다.
    /// </summary>
    public class Auth
    {
        const int ENCODE_XORMASK = 92;		//'\', XOR 마스크

        /// <summary>
        /// 암호화 과정에서 ID와 Password 사이에 들어가는 문자 
        /// </summary>
        const char ENCODE_DELIMETER = '\u0002';	//"0x02", STX 캐릭터

        const char ENCODE_CHAR_OFFSET1 = 'D';

        const char ENCODE_CHAR_OFFSET2 = 'a';

        #region 통신용, OZ 간 통신시 사용패턴에 맞춰 코딩됨

        public static string Encode(string id, string password)
        {
            return Encode(id, password, ENCODE_DELIMETER);
        }

        public static void Decode(string encrypted, out string name, out string password)
        {
            Decode(encrypted, out name, out password, ENCODE_DELIMETER);
        }

        #endregion
        #region 내부 인 클래스용

        /// <summary>
        /// 최초 local, dataModule, 서버 간 통신이구현시 인코드는 단일 문자열을 사용했었음. 
        /// 이런 이유로 아래의 함수들에서는 id/password 형식대신에 인코딩 결과 문자열이 바로 넘어옴
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal static string Encode(string str)
        {
            StringBuilder encode = new StringBuilder(256);
            byte[] bytes = OZString.ToByteArray(str);

            int code;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Because + binds tighter than ^, this is bytes[i] ^ (92 + i). For byte 0x41 at i
                // = 0, 0x41 ^ 0x5C = 0x1D: the low nibble 13 gives 'D' + 13 = 'Q', the high nibble
                // 1 gives 'a' + 1 = 'b', and the output is "Qb". From i = 164 the mask exceeds a
                // byte, but only its low eight bits affect the two nibbles and the byte cast in
                // Decode, so long inputs still round-trip.
                code = bytes[i] ^ ENCODE_XORMASK + i;
                encode.Append((char)(ENCODE_CHAR_OFFSET1 + (code & 15)));
                encode.Append((char)(ENCODE_CHAR_OFFSET2 + ((code >> 4) & 15)));
            }

            return encode.ToString();
        }

        internal static string Decode(string encryption)
        {
            // Null or empty input gives an empty string; an odd trailing character is ignored
            // because the length is halved.
            if (encryption == null || encryption.Length <= 0)
            {
                return "";
            }

            char[] pwd = encryption.ToCharArray();
            byte[] bytes = new byte[pwd.Length / 2];

            int code;
            int i = 0, j = 0;
            for (; i < bytes.Length; i++)
            {
                code = pwd[j++] - ENCODE_CHAR_OFFSET1;
                code |= (pwd[j++] - ENCODE_CHAR_OFFSET2) << 4;

                bytes[i] = (byte)(code ^ ENCODE_XORMASK + i);
            }

            return OZString.ToString(bytes);
        }

        #endregion
        #region 외부 xml 파일 등을 복호화 시키기 위한 함수들

        internal static string Encode(string id, string password, char delimiter)
        {
            StringBuilder encode = new StringBuilder(256);

            string str = id + delimiter + password;
            byte[] bytes = OZString.ToByteArray(str);

            int code;
            for (int i = 0; i < bytes.Length; i++)
            {
                code = bytes[i] ^ ENCODE_XORMASK + i;
                encode.Append((char)(ENCODE_CHAR_OFFSET1 + (code & 15)));
                encode.Append((char)(ENCODE_CHAR_OFFSET2 + ((code >> 4) & 15)));
            }

            return encode.ToString();
        }

        internal static void Decode(string encrypted, out string name, out string password, char delimiter)
        {
            //	uses char[] instead of string because string is immutable.
            char[] pwd = encrypted.ToCharArray();
            byte[] bytes = new byte[pwd.Length / 2];

            int code;
            int i = 0, j = 0;
            for (; i < bytes.Length; i++)
            {
                code = pwd[j++] - ENCODE_CHAR_OFFSET1;
                code |= (pwd[j++] - ENCODE_CHAR_OFFSET2) << 4;

                bytes[i] = (byte)(code ^ ENCODE_XORMASK + i);
            }

            string tmp = OZString.ToString(bytes);
            int delimIdx = tmp.IndexOf(delimiter);

            // Without the delimiter, name is null and password is the original encoded argument,
            // not the decoded text.
            if (delimIdx < 0)
            {
                name = null;
                password = encrypted;
            }
            else
            {
                name = tmp.Substring(0, delimIdx);
                password = tmp.Substring(delimIdx + 1);
            }
        }

        #endregion
    }
}
