/*
 * Serializes and deserializes a log-related framework response whose wire layout depends on
 * MessageCode. For GET_RECENT_LOG a timestamp, offset and data stream are exchanged.
 * GET_RECENT_LOG_EX instead streams live: once a second it asks the log manager for recent log
 * text and writes it, or an empty string when nothing moved, until a write fails. ReadInternal
 * mirrors the write layout for the codes that carry a body.
 */
using System;
using System.IO;

using oz.framework.cp.io;
using oz.util;
using FrameworkEngine = zWjZ;
using Util = IOUtil;


namespace oz.framework.cp.message
{
    [DenyObfuscation]
    sealed class FrameworkResponseLogEx : OZFrameworkMessage
    {
        long m_lastSentTime;
        int m_offset;
        string m_fileName;
        string[] m_logFileList;
        Stream m_data;

        internal long LastSentTime
        {
            set { m_lastSentTime = value; }
            get { return m_lastSentTime; }
        }

        internal int Offset
        {
            set { m_offset = value; }
            get { return m_offset; }
        }

        internal string FileName
        {
            set { m_fileName = value; }
            get { return m_fileName; }
        }

        internal string[] LogFileList
        {
            set { m_logFileList = value; }
            get { return m_logFileList; }
        }

        internal Stream Data
        {
            set { m_data = value; }
            get { return m_data; }
        }

        /// <summary>
        /// The layout is chosen by MessageCode, and codes not listed write nothing beyond what the
        /// caller already wrote.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((OZFrameworkConst)MessageCode)
            {
                // Field order must match the GET_RECENT_LOG case in ReadInternal: a long, then an
                // int, then the stream.
                case OZFrameworkConst.GET_RECENT_LOG:
                    @out.WriteLong(m_lastSentTime);
                    @out.WriteInt(m_offset);
                    Util.Write(m_data, @out);
                    break;
                case OZFrameworkConst.GET_RECENT_LOG_EX:
                    // Pushes out whatever was already buffered so the peer gets it before the
                    // first one-second wait.
                    @out.Flush();
                    // All four position values start at -1, and GetRecentLog advances
                    // m_lastSentTime and m_offset through ref. If the first call leaves them at
                    // -1, the first pass sends an empty string.
                    long oldLastSentTime = -1;
                    int oldOffset = -1;
                    m_lastSentTime = -1;
                    m_offset = -1;
                    MemoryStream mem = null;
                    // The loop ends only by the thrown IOException or a return after a failed
                    // write, so control never reaches the next case.
                    while (true)
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(1000);
                            mem = FrameworkEngine.LogManager.Explorer.GetRecentLog(ref m_lastSentTime, ref m_offset);
                        }
                        catch (Exception te)
                        {
                            // Any failure from GetRecentLog is rethrown as an IOException that
                            // carries only the original message.
                            throw new IOException(te.Message);
                        }

                        // A moved position means new log text; for example, an offset going from
                        // 120 to 180 sends the returned buffer, while unchanged values send an
                        // empty string.
                        if (m_lastSentTime != oldLastSentTime || m_offset != oldOffset)
                        {
                            try
                            {
                                @out.WriteString(OZString.ToString(mem.ToArray()));
                                @out.Flush();
                            }
                            catch (Exception)
                            {
                                // A failed write is taken as the peer going away: m_alive is
                                // cleared and the method returns instead of throwing.
                                m_alive = false;
                                return;
                            }

                            oldLastSentTime = m_lastSentTime;
                            oldOffset = m_offset;
                        }
                        else
                        {
                            try
                            {
                                // Sending an empty string each second lets a closed connection
                                // show up as a failed write.
                                @out.WriteString("");
                                @out.Flush();
                            }
                            catch (Exception)
                            {
                                m_alive = false;
                                return;
                            }
                        }
                    }
                case OZFrameworkConst.GET_LOG_FILE:
                    Util.Write(m_data, @out);
                    break;
                case OZFrameworkConst.GET_LOG_LIST:
                    Util.Write(m_logFileList, @out);
                    break;
                case OZFrameworkConst.GET_THREAD_DUMP:
                    // This code has no body, so only pending output is flushed.
                    @out.Flush();
                    break;
                case OZFrameworkConst.PAUSE_THREAD_DUMP:
                case OZFrameworkConst.RESUME_THREAD_DUMP:
                case OZFrameworkConst.SET_THREAD_DUMP_INTERVAL:
                    break;
            }
        }

        /// <summary>
        /// Codes without a case read nothing and leave the fields unchanged.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((OZFrameworkConst)MessageCode)
            {
                case OZFrameworkConst.GET_RECENT_LOG:
                    m_lastSentTime = @in.ReadLong();
                    m_offset = @in.ReadInt();
                    m_data = Util.Read(@in);
                    break;
                case OZFrameworkConst.GET_LOG_FILE:
                    m_data = Util.Read(@in);
                    break;
                case OZFrameworkConst.GET_LOG_LIST:
                    // The list is filled through the out parameter rather than a return value.
                    Util.Read(out m_logFileList, @in);
                    break;
            }
        }
    }
}
