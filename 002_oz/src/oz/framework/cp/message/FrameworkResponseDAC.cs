/*
 * A message carrying a list of strings, with MessageCode doubling as their count. AddResult
 * appends a string and sets MessageCode to the new count. WriteInternal writes only the strings,
 * and ReadInternal reads back as many strings as MessageCode says. MessageCode must therefore be
 * known before ReadInternal runs.
 */
using System.Collections;
using oz.framework.cp.io;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;

namespace oz.framework.cp.message {
    [oz.util.DenyObfuscation]
    sealed class FrameworkResponseDAC : zseZ {
        // コンストラクタ --------------------
        public FrameworkResponseDAC() {
        }

        // プロパティ(内部) --------------------
        internal IList Result {
            get { return m_result; }
        }


        // メソッド(内部) --------------------
        // メッセージコードを設定する。
        internal void AddResult(string s) {
            m_result.Add(s);
            MessageCode = m_result.Count;
        }

        internal override void ReadInternal(OZDataStream @in) {
            // MessageCode carries the number of results (see AddResult).
            m_result.Clear();
            // For example, MessageCode 3 reads three strings in order; 0 leaves the list empty.
            for (int i = 0; i < MessageCode; i++) {
                m_result.Add(@in.ReadString());
            }
        }

        internal override void WriteInternal(OZDataStream @out) {
            // No count is written; the reader relies on MessageCode matching m_result.Count, which
            // holds when results are added through AddResult.
            foreach (string s in m_result) {
                @out.WriteString(s);
            }
        }


        // フィールド(外部非公開) --------------------
        // 経過情報
        ArrayList m_result = new ArrayList();
    }

}
