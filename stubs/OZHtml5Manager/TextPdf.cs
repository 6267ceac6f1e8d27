// Part of the stand-ins for the outside report renderers (the HTML5 manager / scheduler render
// server and the report viewer assembly OZWPFViewer), which can't be had here. It writes the
// plainest valid PDF: one page per text, Helvetica, one line per text line.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OZStandIn
{
    internal static class TextPdf
    {
        internal static byte[] Write(IList<string> pages)
        {
            if (pages.Count == 0)
                pages = new[] { "" };
            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
                kids.Append(4 + i * 2).Append(" 0 R ");
            objects.Add("<< /Type /Pages /Kids [ " + kids + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            for (int i = 0; i < pages.Count; i++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + i * 2) + " 0 R >>");
                StringBuilder text = new StringBuilder("BT /F1 12 Tf 14 TL 50 800 Td");
                foreach (string line in pages[i].Replace("\r", "").Split('\n'))
                    text.Append(" (").Append(escape(line)).Append(") '");
                text.Append(" ET");
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream");
            }

            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            append(ms, "%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(ms.Length);
                append(ms, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = ms.Length;
            StringBuilder table = new StringBuilder();
            table.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                table.Append(offset.ToString("D10")).Append(" 00000 n \n");
            table.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            append(ms, table.ToString());
            return ms.ToArray();
        }

        private static string escape(string line)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in line)
            {
                if (c == '(' || c == ')' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < 32 || c > 126)
                    sb.Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static void append(MemoryStream ms, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
