/*
 * Copies bytes between streams and reads and writes a length-prefixed wire format on OZDataStream:
 * raw byte blocks, arrays, ITransportable collections and nested field groups. It also wraps data
 * in GZip or Zip through SharpZipLib and offers close helpers that swallow errors. Every copy loop
 * borrows its buffer from BufPool.XtAq and hands it back through BufPool.ReleaseBuffer in a
 * finally block, so the pooled buffer's length caps each single read. Each Write overload puts an
 * int count before the payload, and the matching Read takes that int first, so writer and reader
 * must be paired by type. The compression helpers return MemoryStreams rewound to position 0.
 */
using System.IO;
using System.Xml;
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using oz.util;
using oz.dm.meta;
using oz.framework.db;
using oz.framework.cp.io;
using oz.util.error;
using oz.xml;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// Holds only static members; the private constructor below keeps anyone from creating an instance.
/// </summary>
internal class IOUtil
{
    
    private IOUtil()
    {
    }
    
    /// <summary>
    /// Copies from the input's current position until Read returns 0, then flushes the output. It
    /// returns the number of bytes copied and closes neither stream. For example, a 10-byte input
    /// copied through a larger buffer gives one Write of 10 bytes and returns 10.
    /// </summary>
    public static int Transfer( Stream in_Renamed, Stream out_Renamed)
    {
        byte[] buffer = BufPool.XtAq();
        int size = 0;

        try
        {
            int numRead;
            while ((numRead = in_Renamed.Read(buffer, 0, buffer.Length)) > 0)
            {
                out_Renamed.Write(buffer, 0, numRead);
                size += numRead;
            }
            out_Renamed.Flush();
        }
        finally
        {
            BufPool.ReleaseBuffer(buffer);
        }

        return size;
    }

    /// <summary>
    /// The returned count is the number of decompressed bytes written, not the compressed bytes
    /// read. The GZip wrapper is closed in the finally block, so it is released even when a read or
    /// write throws.
    /// </summary>
    public static int TransferUnGZip(Stream in_Renamed, Stream out_Renamed)
    {
        byte[] buffer = BufPool.XtAq();
        GZipInputStream ungzip = null;
        int size = 0;

        try
        {
            ungzip = new GZipInputStream(in_Renamed);

            int numRead;
            while ((numRead = ungzip.Read(buffer, 0, buffer.Length)) > 0)
            {
                out_Renamed.Write(buffer, 0, numRead);
                size += numRead;
            }
            out_Renamed.Flush();
        }
        finally
        {
            if (ungzip != null)
            {
                ungzip.Close();
            }

            BufPool.ReleaseBuffer(buffer);
        }
        return size;
    }
    
    /// <summary>
    /// Copies length bytes starting at the absolute offset, then puts the input back at the
    /// position it had before. A caller that is reading the input sequentially is therefore not
    /// disturbed. If the input ends before length bytes are read, the loop stops early without an
    /// error.
    /// </summary>
    public static void Transfer( Stream in_Renamed, Stream out_Renamed, int offset, long length)
    {
        // Seeking and restoring the position must act on the underlying stream, so an OZDataStream
        // wrapper is stripped first.
        if (in_Renamed is OZDataStream)
            in_Renamed = ((OZDataStream) in_Renamed).BaseStream;

        // For a NetworkStream the method returns at once and nothing is written to the output.
        if (in_Renamed is NetworkStream) // NetworkStream에 대해서는 position을 조정하지 않는다(seek support 안하고 오버라이딩하면서 생긴 일련의 문제들...)
            return ;

        long oldPosition = in_Renamed.Position;

        in_Renamed.Seek(offset, SeekOrigin.Begin);

        byte[] buffer = BufPool.XtAq();
        try
        {
            int remained = (int)length;
            int numRead = 0;
            int currentLength;
            int MAX_BUF_SIZE = buffer.Length;

            do
            {
                // Each read asks for at most one buffer's worth. If the buffer held 4096 bytes, a
                // length of 10000 would be read as 4096, 4096 and then 1808.
                currentLength = remained <= MAX_BUF_SIZE ? remained : MAX_BUF_SIZE;
                numRead = in_Renamed.Read(buffer, 0, currentLength);
                if (numRead <= 0)
                    break;
                out_Renamed.Write(buffer, 0, numRead);
                remained -= numRead;
            } while (remained > 0);
            in_Renamed.Position = oldPosition;
            out_Renamed.Flush();
        }
        finally
        {
            BufPool.ReleaseBuffer(buffer);
        }
    }

    /// <summary>
    /// Swallows only IOException; any other exception thrown by Close still reaches the caller.
    /// </summary>
    public static void Finalize(Stream stream)
    {
        if (stream != null)
        {
            try
            {
                stream.Close();
            }
            catch (IOException ex)
            {
                ;
            }
        }
    }

    /// <summary>
    /// Unlike the Stream overload, this one swallows every exception from Close.
    /// </summary>
    public static void Finalize(XmlTextReader reader)
    {
        if (reader != null)
        {
            try
            {
                reader.Close();
            }
            catch (Exception ex)
            {
                ;
            }
        }
    }
    
    /// <summary>
    /// Setting the caller's variable to null lets later cleanup code see that the stream has
    /// already been closed.
    /// </summary>
    public static void Finalize(ref Stream stream)
    {
        IOUtil.Finalize(stream);
        stream = null;
    }
    
    public static void Finalize(ref TextWriter writer)
    {
        IOUtil.Finalize(writer);
        writer = null;
    }
    
    public static void Finalize(ref TextReader reader)
    {
        IOUtil.Finalize(reader);
        reader = null;
    }
    /// <summary>
    /// Does no exception handling, so a failure in Close reaches the caller.
    /// </summary>
    public static void FinalizeDirectly(Stream stream)
    {
        if (stream != null)
        {
            stream.Close();
        }
    }
    
    public static void Finalize(TextReader reader)
    {
        if (reader != null)
        {
            try
            {
                reader.Close();
            }
            catch (IOException ex)
            {
                ;
            }
        }
    }
    
    public static void Finalize(TextWriter writer)
    {
        if (writer != null)
        {
            try
            {
                writer.Close();
            }
            catch (IOException ex)
            {
                ;
            }
        }
    }

    /// <summary>
    /// Any exception from closing the socket is swallowed.
    /// </summary>
    public static void Finalize(Socket client)
    {
        if (client != null)
        {
            try
            {
                client.Close();
            }
            catch (Exception ex)
            {
                ;
            }
        }
    }

    /// <summary>
    /// Reads the int length prefix, then copies up to that many bytes, stopping early if the source
    /// runs out. A zero or negative prefix copies nothing. Afterwards the output is moved back to
    /// where writing began. For example, with the output at position 0 and a prefix of 300, it
    /// writes 300 bytes and leaves the output at 0, ready to read back.
    /// </summary>
    public static void Read(OZDataStream in_Renamed, Stream out_Renamed)
    {
        int size = in_Renamed.ReadInt();
        byte[] buf = BufPool.XtAq();

        int maxBufSize = buf.Length;

        try
        {
            long oldPos = out_Renamed.Position;
            int readed = 0;
            int remains = size;
            while (remains > 0)
            {
                readed = in_Renamed.Read(buf, 0, maxBufSize < remains ? maxBufSize : remains);
                if (readed <= 0)
                    break;
                out_Renamed.Write(buf, 0, readed);
                remains -= readed;
            }

            out_Renamed.Position = oldPos;
        }
        finally
        {
            BufPool.ReleaseBuffer(buf);
        }
    }

    /// <summary>
    /// The new stream starts at position 0, and the Read above restores that position, so the
    /// caller can read the target straight away.
    /// </summary>
    public static void Read(OZDataStream source, out MemoryStream target)
    {
        target = new MemoryStream();
        IOUtil.Read(source, target);
    }

    /// <summary>
    /// Reads the length-prefixed compressed block into memory and rewinds it, because the GZip
    /// reader must start at the header. The result is the decompressed MemoryStream. This is the
    /// reading side of WriteGZip.
    /// </summary>
    public static MemoryStream ReadGZip(OZDataStream source)
    {
        int size = source.ReadInt();
        byte[] buffer = BufPool.XtAq();

        MemoryStream memoryStream = new MemoryStream();

        try
        {
            int readed = 0;
            int totalRead = size;
            int maxBufferSize = buffer.Length;

            while (totalRead > 0)
            {
                readed = source.Read(buffer, 0, totalRead > maxBufferSize ? maxBufferSize : totalRead);
                if (readed <= 0)
                    break;
                memoryStream.Write(buffer, 0, readed);
                totalRead -= readed;
            }
            memoryStream.Flush();
            memoryStream.Position = 0;

            return (IOUtil.DecompressGZip(memoryStream));
        }
        finally
        {
            BufPool.ReleaseBuffer(buffer);
        }
    }

    /// <summary>
    /// Compresses the whole input and then writes it as one length-prefixed block through
    /// Write(Stream, OZDataStream).
    /// </summary>
    public static void WriteGZip(Stream in_Renamed, OZDataStream out_Renamed)
    {
        MemoryStream gzipedBuffer = IOUtil.CompressGZip(in_Renamed);
        IOUtil.Write(gzipedBuffer, out_Renamed);
    }
        
    public static void ReadGZip(OZDataStream in_Renamed, out MemoryStream out_Renamed)
    {
        out_Renamed = IOUtil.ReadGZip(in_Renamed);
    }

    /// <summary>
    /// Sizes the capacity from the input's Length, so the input must support Length. Copying starts
    /// at the input's current position. Finish writes the rest of the compressed data and the GZip
    /// trailer without closing the MemoryStream, which is then rewound and returned.
    /// </summary>
    public static MemoryStream CompressGZip( Stream in_Renamed)
    {
        MemoryStream out_Renamed = new MemoryStream((int) in_Renamed.Length);
        GZipOutputStream gzout = new GZipOutputStream(out_Renamed);
        IOUtil.Transfer(in_Renamed, gzout);
        gzout.Finish();
        out_Renamed.Position = 0;
        return out_Renamed;
    }

    /// <summary>
    /// Decompresses from the input's current position into a new MemoryStream, which is rewound
    /// before it is returned.
    /// </summary>
    public static MemoryStream DecompressGZip( Stream in_Renamed)
    {
        MemoryStream out_Renamed = new MemoryStream();
        GZipInputStream gzin = new GZipInputStream(in_Renamed);
        IOUtil.Transfer(gzin, out_Renamed);
        out_Renamed.Position = 0;
        return out_Renamed;
    }

    /// <summary>
    /// Writes exactly one entry into the Zip archive. Finish writes the archive's closing
    /// directory, and Flush pushes it to out_Renamed, which stays open for the caller.
    /// </summary>
    public static void CompressZip( Stream in_Renamed, Stream out_Renamed, String name )
    {
        ZipEntry ze = null;
        ZipOutputStream ozos = null;

        ozos = new ZipOutputStream(out_Renamed);

        ze = new ZipEntry("noname.zip");
        ozos.PutNextEntry(ze);

        IOUtil.Transfer(in_Renamed, ozos);
                
        ozos.CloseEntry();
        ozos.Finish();
        ozos.Flush();
    }
        
    /// <summary>
    /// Returns a fresh stream holding the first entry's contents, rewound to 0.
    /// </summary>
    internal static MemoryStream DecompressZip(Stream in_Renamed)
    {
        MemoryStream out_Renamed = new MemoryStream();
        DecompressZip(in_Renamed, out_Renamed);
        out_Renamed.Position = 0;
        return out_Renamed;
    }
    
    /// <summary>
    /// GetNextEntry moves to the first entry only, and Transfer reads until that entry's data ends,
    /// so any later entries are ignored. The output's starting position is restored so the caller
    /// can read back what was written.
    /// </summary>
    public static void DecompressZip(Stream in_Renamed, Stream out_Renamed)
    {
        long oldpos = out_Renamed.Position;
        ZipInputStream ise = new ZipInputStream(in_Renamed);
        ise.GetNextEntry();
        IOUtil.Transfer(ise, out_Renamed);
        ise.CloseEntry();
        out_Renamed.Flush();
        out_Renamed.Position = oldpos;
    }

    /// <summary>
    /// Rejects a negative count before any element is read. A count of 0 gives an empty array.
    /// </summary>
    private static int ReadLength(OZDataStream in_Renamed)
    {
        int length = in_Renamed.ReadInt();
        if (length < 0)
        {
            throw new OverflowException("Invalid array length: " + length);
        }
        return length;
    }

    /// <summary>
    /// Each element is read with ReadString, which matches the WriteString calls in
    /// Write(String[]). The list grows as items arrive instead of being allocated at the full count
    /// up front.
    /// </summary>
    public static void Read(out String[] result, OZDataStream in_Renamed)
    {
        int length = ReadLength(in_Renamed);
        List<String> items = new List<String>();

        for (int i = 0; i < length; i++)
        {
            items.Add(in_Renamed.ReadString());
        }
        result = items.ToArray();
    }

    public static void Read(out int[] result, OZDataStream in_Renamed)
    {
        int length = ReadLength(in_Renamed);
        List<int> items = new List<int>();

        for (int i = 0; i < length; i++)
        {
            items.Add(in_Renamed.ReadInt());
        }
        result = items.ToArray();
    }

    public static void Read(out long[] result, OZDataStream in_Renamed)
    {
        int length = ReadLength(in_Renamed);
        List<long> items = new List<long>();

        for (int i = 0; i < length; i++)
        {
            items.Add(in_Renamed.ReadLong());
        }
        result = items.ToArray();
    }

    public static void Read(out bool[] result, OZDataStream in_Renamed)
    {
        int length = ReadLength(in_Renamed);
        List<bool> items = new List<bool>();

        for (int i = 0; i < length; i++)
        {
            items.Add(in_Renamed.ReadBoolean());
        }
        result = items.ToArray();
    }

    /// <summary>
    /// Unlike Read(OZDataStream, Stream), a source that ends short throws EndOfStreamException
    /// instead of returning fewer bytes.
    /// </summary>
    public static void Read(out byte[] result, OZDataStream in_Renamed)
    {
        int length = ReadLength(in_Renamed);
        MemoryStream collected = new MemoryStream();
        byte[] buffer = BufPool.XtAq();

        try
        {
            int remains = length;
            while (remains > 0)
            {
                int readed = in_Renamed.Read(buffer, 0, buffer.Length < remains ? buffer.Length : remains);
                if (readed <= 0)
                {
                    throw new EndOfStreamException();
                }
                collected.Write(buffer, 0, readed);
                remains -= readed;
            }
        }
        finally
        {
            BufPool.ReleaseBuffer(buffer);
        }

        result = collected.ToArray();
    }
    /// <summary>
    /// The MemoryStream is not writable, but its buffer is publicly visible, so GetBuffer works on
    /// it. When OZCollection.IsNullOrEmpty reports the bytes as empty, Stream.Null is returned
    /// instead.
    /// </summary>
    public static Stream Read(OZDataStream in_Renamed)
    {
        byte[] buffer;
        IOUtil.Read(out buffer, in_Renamed);

        if (!OZCollection.IsNullOrEmpty(buffer))
        {
            return new MemoryStream(buffer, 0, buffer.Length, false, true);
        }

        return Stream.Null;
    }
    
    /// <summary>
    /// The count prefix has to match what Write(ICollection, OZDataStream) wrote. Only the first
    /// element is checked for ITransportable, and the early return for a count of 0 keeps objs[0]
    /// from being indexed. Each element then reads its own fields from the stream in array order.
    /// </summary>
    public static Object[] Read(Type t, OZDataStream in_Renamed)
    {
        int count = in_Renamed.ReadInt();
        Object[] objs = OZCollection.CreateInstanceArray(t, count);

        if (count == 0) return objs;

        if (!(objs[0] is ITransportable))
        {
            throw new System.ArgumentException(t.Name + " does not implement ITransportable interface");
        }

        System.Collections.IEnumerator etr = objs.GetEnumerator();
        while (etr.MoveNext())
        {
            ITransportable trans = (ITransportable)etr.Current;
            trans.Read(in_Renamed);
        }

        return objs;
    }

    /// <summary>
    /// The layout is an outer group count, then for each group a field count followed by name,
    /// value and DataType for every field. Reading the type as an int and casting it to DataType
    /// performs no range check.
    /// </summary>
    public static OZFieldCollections ReadFields(OZDataStream in_Renamed)
    {
        int count = in_Renamed.ReadInt();
        OZFieldCollections fields = new OZFieldCollections(count);

        for (int i = 0; i < count; i++)
        {
            int fieldCount = in_Renamed.ReadInt();
            fields.Add(new OZFieldCollection());

            for (int j = 0; j < fieldCount; j++)
            {
                OZBasicDataField dataField = new OZBasicDataField();
                dataField.FieldName = in_Renamed.ReadUTF();
                dataField.Value = in_Renamed.ReadUTF();
                dataField.FieldType = (DataType)in_Renamed.ReadInt();

                fields[i].Add(dataField);
            }
        }

        return fields;
    }

    /// <summary>
    /// A null collection is written as a count of 0. Every element must implement ITransportable,
    /// or the cast throws InvalidCastException partway through the write.
    /// </summary>
    public static void Write(ICollection col, OZDataStream out_Renamed)
    {
        int length = col == null ? 0 : col.Count;
        out_Renamed.WriteInt(length);

        if (col != null)
        {
            IEnumerator etr = col.GetEnumerator();
            while (etr.MoveNext())
            {
                ((ITransportable)etr.Current).Write(out_Renamed);
            }
        }
    }

    /// <summary>
    /// Null and empty arrays are both written as a length of 0, so the reader cannot tell them
    /// apart.
    /// </summary>
    public static void Write(byte[] data, OZDataStream out_Renamed)
    {
        if (data == null)
        {
            out_Renamed.WriteInt(0);
            return ;
        }

        out_Renamed.WriteInt(data.Length);
        out_Renamed.Write(data, 0, data.Length);
    }

    /// <summary>
    /// A null array is written as a count of 0, so the reader gets back an empty array rather than
    /// null.
    /// </summary>
    public static void Write(String[] data, OZDataStream out_Renamed)
    {
        if (data == null)
        {
            out_Renamed.WriteInt(0);
            return;
        }

        int length = data.Length;

        out_Renamed.WriteInt(length);

        for (int i = 0; i < length; i++)
        {
            out_Renamed.WriteString(data[i]);
        }
    }

    /// <summary>
    /// The length prefix comes from OZCollection.GetLength rather than from data.Length.
    /// </summary>
    public static void Write(bool[] data, OZDataStream out_Renamed)
    {
        int length = OZCollection.GetLength(data);
        out_Renamed.WriteInt(length);

        for (int i = 0; i < length; i++)
        {
            out_Renamed.WriteBoolean(data[i]);
        }
    }

    public static void Write(Stream in_Renamed, OZDataStream out_Renamed)
    {
        Write(in_Renamed, out_Renamed, 0);
    }

    /// <summary>
    /// Needs a stream that supports Length and Position. If the offset is at or past the end, only
    /// a 0 prefix is written. For example, with a length of 100 and an offset of 20, the prefix is
    /// 80 and the 80 bytes from position 20 follow.
    /// </summary>
    public static void Write(Stream in_Renamed, OZDataStream out_Renamed, int offset)
    {
        if (in_Renamed == null || in_Renamed.Length <= offset)
        {
            out_Renamed.WriteInt(0);
            return ;
        }
        
        out_Renamed.WriteInt((int)(in_Renamed.Length - offset));

        in_Renamed.Position = offset;
        IOUtil.Transfer(in_Renamed, out_Renamed);
    }

    /// <summary>
    /// The offset-based Transfer restores the input's position, but the returned stream is left at
    /// the end of what was copied. Callers must rewind it before reading. For a NetworkStream input
    /// the result is empty.
    /// </summary>
    public static MemoryStream Extract(Stream in_Renamed, int offset, int length)
    {
        MemoryStream out_Renamed = new MemoryStream(length);

        IOUtil.Transfer(in_Renamed, out_Renamed, offset, length);

        return out_Renamed;
    }

    public static MemoryStream LoadToMemory(Stream in_Renamed)
    {
        return LoadToMemory(in_Renamed, false);
    }

    /// <summary>
    /// With loadWholeData set, the input is rewound to 0 first and must therefore be seekable. A
    /// MemoryStream input is returned as the same object at its current position, not as a copy.
    /// Any other stream is copied from its current position and the copy is rewound.
    /// </summary>
    public static MemoryStream LoadToMemory(Stream in_Renamed, bool loadWholeData)
    {
        if (loadWholeData) {
            if (!in_Renamed.CanSeek) {
                throw new System.InvalidOperationException("The stream's position cannot be moved. Transformation failed. ");
            }
            in_Renamed.Position = 0;
        }

        if (in_Renamed is MemoryStream)
        {
            return (MemoryStream) in_Renamed;
        }

        MemoryStream memStream = new MemoryStream();

        IOUtil.Transfer(in_Renamed, memStream);
        memStream.Position = 0;
        return memStream;
    }

    /// <summary>
    /// The status code is set before any body is written. response.End then ends the request, so
    /// code after this call in the calling page does not run as normal.
    /// </summary>
    public static void SendMessage(HttpResponse response, HttpStatusCode status, String message)
    {
        response.StatusCode = (int) status;
        if (message != null)
        {
            response.Write(message);
        }

        response.End();
    }

    /// <summary>
    /// A body is written only when message is non-null. Closing OutputStream completes the listener
    /// response in every case.
    /// </summary>
    public static void SendMessage(HttpListenerResponse response, HttpStatusCode status, String message)
    {
        response.StatusCode = (int)status;
        byte[] messages = OZString.ToByteArray(message);
        if (message != null)
        {
            response.OutputStream.Write(messages, 0, messages.Length);
        }
        response.OutputStream.Close();
    }

}
