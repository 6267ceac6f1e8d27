/*
 * Wraps another stream and passes every byte read from it or written to it through a
 * byte-at-a-time XOR cipher keyed by up to 16 password bytes. For each byte, assemble derives a
 * 16-bit value from the password bytes and the register state carried over from the previous byte.
 * The XOR of that value's high and low bytes is the keystream byte. The plaintext byte is then
 * folded into all 16 password bytes, so each keystream byte depends on every byte processed before
 * it. Both sides must therefore process bytes in the same order, and seeking passes straight to
 * the wrapped stream without touching the cipher state.
 */
using oz.framework;
using oz.util;
using System;
using System.IO;

namespace oz.framework.cp.io
{
    public class PC1Stream : Stream
    {
        /// <summary>
        /// Wrapped stream; every member not involved in the cipher forwards to it, and Close closes
        /// it.
        /// </summary>
        private Stream _source;
        // 변수 : 암호화/복호화 중간에 사용하는 변수들 
        // 16 bit 변수
        char ax, bx, cx, dx, si, x1a2, res, i, inter;
        // 8 bit 변수
        char cfc, cfd;
        // key
        char[] x1a0 = new char[8];
        /// <summary>
        /// Working key: the constructor copies up to 16 password bytes here and leaves the rest
        /// zero. Only indexes 0 to 15 are ever read or changed, and they change after every byte.
        /// </summary>
        byte[] _password = new byte[17];

        /// <summary>
        /// A password longer than 16 bytes is cut to its first 16. The bytes are copied, so later
        /// changes to the caller's array do not reach the stream.
        /// </summary>
        public PC1Stream(Stream source, byte[] password)
        {
            _source = source;
            Array.Copy(password, 0, _password, 0, Math.Min(16, password.Length));
            this.Clear();
        }


        public override void Close()
        {
            _source.Close();
        }

        /// <summary>
        /// Zeroes the scalar registers. assemble refills each x1a0 entry just before code reads it,
        /// so apart from the password bytes only x1a2 and si carry state from one byte to the next.
        /// </summary>
        public void Clear()
        {
            // 개별 초기화...
            cfd = cfc = inter = i = res = x1a2 = si = dx = cx = bx = ax = (char)0;

            // 배열 초기화...
            x1a0.Initialize();
        }

        #region Stream Member Implementation
        public override bool CanRead
        {
            get
            {
                return _source.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return _source.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return _source.CanWrite;
            }
        }

        public override void Flush()
        {
            _source.Flush();
        }

        public override long Length
        {
            get
            {
                return _source.Length;
            }
        }

        public override long Position
        {
            get
            {
                return _source.Position;
            }
            set
            {
                _source.Position = value;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _source.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _source.SetLength(value);
        }
        #endregion


        /// <summary>
        /// C#용으로 단순화된 복호화 코드
        /// </summary>
        /// <param name="values"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        private void decrypt(byte[] values, int offset, int length)
        {
            int index;

            // byte ==> char로 변경되니 기존 코드들과 약간다르다.
            for (int loop = 0; loop < length; loop++)
            {
                // Runs once per byte before the XOR, exactly as in encrypt, so both directions
                // advance the state in the same way.
                this.assemble();

                cfc = (char)(inter >> 8);
                cfd = (char)(inter & 0x00FF);
                index = values[loop + offset];
                // index becomes the plaintext: ciphertext XOR (high byte XOR low byte of inter).
                // For example, inter 0xA35C gives keystream 0xA3 ^ 0x5C = 0xFF.
                index ^= (cfc ^ cfd);
                // The key is mixed with the recovered plaintext, which is the same value encrypt
                // mixes in, so an encrypting and a decrypting stream stay in step.
                for (int loop2 = 0; loop2 < 16; loop2++)
                {
                    _password[loop2] = (byte)(_password[loop2] ^ index);
                }
                values[loop + offset] = (byte)index;

            }
        }

        public override int ReadByte()
        {
            byte[] bb16 = null;
            int si16 = _source.ReadByte();
            // At end of stream, -1 is returned before the cipher advances.
            if (-1 == si16) return si16;

            byte[] bb8 = new byte[1];
            bb8[0] = (byte)si16;
            bb16 = bb8;

            this.decrypt(bb16, 0, 1);
            return bb16[0];
        }

        public override int Read(byte[] data, int offset, int length)
        {
            // Only the bytes the wrapped stream actually delivered are decrypted, so a short read
            // keeps the cipher in step. A return of 0 leaves the state untouched.
            int length2 = _source.Read(data, offset, length);
            if (0 == length2) return length2;

            this.decrypt(data, offset, length2);
            return length2;
        }

        internal void Write(byte[] buffer)
        {
            this.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// C#용으로 단순화 된 Encrypt 코드
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Empty writes return before any byte is encrypted, so the cipher state is unchanged.
            if (count < 1)
                return;

            // Ciphertext goes into a separate array, so the caller's buffer keeps its plaintext.
            byte[] destinationArray = new byte[count];

            for (int loop = 0; loop < count; loop++)
            {
                destinationArray[loop] = this.encrypt(buffer[loop + offset]);
            }
            _source.Write(destinationArray, 0, count);
        }

        public override void WriteByte(byte value)
        {
            _source.WriteByte(this.encrypt(value));
        }

        /// <summary>
        /// 데이터를 암호화 한다
        /// </summary>
        /// <param name="value">암호화전 원본 데이터</param>
        /// <returns>암호화된 데이터</returns>
        private byte encrypt(byte value)
        {
            assemble();

            cfc = (char)(inter >> 8);
            cfd = (char)(inter & 0x00FF);
            for (int loop = 0; loop < 16; loop++)
            {
                _password[loop] = (byte)(_password[loop] ^ value);
            }

            return (byte)(value ^ (cfc ^ cfd));
        }


        #region makePC1Code

        // ValueType이다...
        private void swap(ref char value1, ref char value2)
        {
            char temp;
            temp = value1;
            value1 = value2;
            value2 = temp;
        }

        /// <summary>
        /// One mixing round on word x1a0[i]: it is combined with x1a2 + i and si through 16-bit
        /// multiplies by 0x4E35 and 0x015A. The round stores the new word back, updates x1a2 and
        /// si, leaves ax ^ dx in res and advances i. Each (char) cast keeps the low 16 bits, and
        /// the int products stay below 2^31 (65535 * 0x4E35 is about 1.3e9).
        /// </summary>
        private void code()
        {
            dx = (char)(x1a2 + i);
            ax = x1a0[i];
            cx = (char)0x015A;
            bx = (char)0x4E35;
            swap(ref ax, ref si);
            swap(ref ax, ref dx);
            if (ax != 0) ax = (char)(ax * bx);
            swap(ref ax, ref cx);
            // After the swap above, ax holds 0x015A, so this branch always runs.
            if (ax != 0)
            {
                ax = (char)(ax * si);
                cx = (char)(ax + cx);
            }
            swap(ref ax, ref si);
            ax = (char)(ax * bx);
            dx = (char)(cx + dx);
            ax++;
            x1a2 = dx;
            x1a0[i] = ax;
            res = (char)(ax ^ dx);
            i++;
        }

        /// <summary>
        /// Builds eight 16-bit words from the 16 password bytes, taken in big-endian pairs, with
        /// each word after the first XORed with the word before it; for example, bytes 0x12 and
        /// 0x34 give 0x1234. code runs once per word, and the XOR of the eight res values becomes
        /// inter.
        /// </summary>
        private void assemble()
        {
            x1a0[0] = (char)(((_password[0x0] << 8) & 0xffff) | (_password[0x1] & 0xff));
            code();
            inter = res;
            for (int loop = 2; loop < 0x10; loop += 2)
            {
                x1a0[loop / 2] = (char)(x1a0[loop / 2 - 1] ^ ((_password[loop] << 8 & 0xffff) | _password[loop + 1] & 0xff));
                code();
                inter ^= res;
            }
            // Resetting i makes the next byte start again at word 0; x1a2 and si are not reset and
            // chain into the next byte.
            i = (char)0;
        }

        #endregion

        /// <summary>
        /// Decrypts hex text with a new stream, so the cipher starts from the key alone. Odd-length
        /// input returns an empty string.
        /// </summary>
        public static string Decrypt(string strKey, string strHexa)
        {
            // 16진수테이터는 짝수여야 한다
            if ((strHexa.Length % 2) != 0) return "";

            int bufferLength = strHexa.Length / 2;
            byte[] buffer = new byte[bufferLength];
            string s;
            char x;
            int v1, v2;
            // 16진수 데이터를 buffer로...
            for (int loop = 0; loop < bufferLength; loop++)
            {
                s = substr(strHexa, loop * 2, 2);
                s = s.ToUpper();
                x = s.ToCharArray()[0];
                // Converts an upper-case hex character to its value: '3' gives 3; 'F' gives 70 -
                // 48 = 22, minus 7 for the characters between '9' and 'A', so 15. "3F" therefore
                // becomes 3 * 16 + 15 = 63.
                v1 = x - '0';
                if (v1 > 9) v1 -= 7;
                x = s.ToCharArray()[1];
                v2 = x - '0';
                if (v2 > 9) v2 -= 7;
                buffer[loop] = (byte)((v1 * 16) + v2);
            }

            MemoryStream ms = new MemoryStream(buffer, 0, bufferLength);

            PC1Stream pc1 = new PC1Stream(ms, OZString.ToByteArray(strKey));
            // buffer를 복호화하여 data 배열에 채움...
            byte[] data = new byte[bufferLength];
            for (int loop = 0; loop < data.Length; loop++)
            {
                data[loop] = 0;
            }
            // A MemoryStream returns every remaining byte in one Read, so this single call
            // decrypts the whole buffer.
            pc1.Read(data, 0, bufferLength);
            ms.Close();

            if (ms != null)
            {
                ms = null;
                buffer = null;
            }

            return OZString.ToString(data);
        }


        #region -- Java String.substring 구현 --------------------------------

        // 시작위치부터 count 길이만큼 문자열(String)을 추출합니다.
        private static string substr(string s, int offset, int count)
        {
            // Clamps the start to zero and the end to the string length, so a range running past
            // the end yields the shorter tail; for example, "ABC" from 2 for 2 gives "C".
            if (offset < 0)
                offset = 0;
            int endIndex = offset + count;
            if (endIndex < 0)
                endIndex = 0;
            if (endIndex > s.Length)
                endIndex = s.Length;
            return s.Substring(offset, endIndex - offset);
        }

        #endregion


    }

}
