/*
 * Holds one category request: a category name, an ODI name, a parameter attribute list and the
 * OZDACItem requests for that category. Read, Read2 and Read3 load all of it at once from an
 * OZDataStream. They share the same header and differ only in the item-array format, with Read
 * also skipping an extra int. Prepare reads only the header and the item count. The items are then
 * read one at a time from that stream as the object, which is its own enumerator, is walked with
 * MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using oz.framework.dac;
using oz.framework.cp.io;
using oz.util;

class DACCategoryRequest : IEnumerator, IEnumerable {
    public String CategoryName { get { return m_categoryName; } set { m_categoryName = value; } }
    public String ODIName { get { return m_odiName; } set { m_odiName = value; } }
    public OZAttributeList ParamSource { get { return m_paramSource; } set { m_paramSource = value; } }

    private String m_categoryName;
    private String m_odiName;
    private OZAttributeList m_paramSource;
    private OZDACItem[] m_requests;

    public OZDACItem[] Requests { get { return m_requests; } set { m_requests = value; } }

    public DACCategoryRequest() {
        m_paramSource = new OZAttributeList();
    }

    public void Read(OZDataStream @in) {
        m_categoryName = @in.ReadString();
        m_odiName = @in.ReadString();
        OZDictionary.Read(m_paramSource, @in);
        // The int read here is discarded; Read2 and Read3 expect the item array directly after the
        // parameter list.
        @in.ReadInt();
        OZDACItem.ReadArray(@in, out m_requests);
    }

    public void Read2(OZDataStream @in) {
        m_categoryName = @in.ReadString();
        m_odiName = @in.ReadString();
        OZDictionary.Read(m_paramSource, @in);
        OZDACItem.ReadArray2(@in, out m_requests);
    }

    /// <summary>
    /// The client half of Read2.
    /// </summary>
    internal void Write2(OZDataStream @out) {
        // Field order must mirror Read2 exactly: two strings, the parameter dictionary, then the
        // item array.
        @out.WriteString(m_categoryName);
        @out.WriteString(m_odiName);
        OZDictionary.Write(m_paramSource, @out);
        OZDACItem.WriteArray2(@out, m_requests);
    }

    public void Read3(OZDataStream @in) {
        m_categoryName = @in.ReadString();
        m_odiName = @in.ReadString();
        OZDictionary.Read(m_paramSource, @in);
        OZDACItem.ReadArray3(@in, out m_requests);
    }


    /// <summary>
    /// Enumeration state: m_count and m_stream come from Prepare, and m_current holds the item read
    /// by the latest MoveNext when no array is loaded.
    /// </summary>
    int m_index;
    int m_count;
    bool m_recognizeType;
    OZDACItem m_current;
    OZDataStream m_stream;
    internal void Prepare(OZDataStream @in, bool recognizeType) {
        m_categoryName = @in.ReadString();
        m_odiName = @in.ReadString();
        OZDictionary.Read(m_paramSource, @in);
        // Clearing the array switches Current, MoveNext and Length to streaming mode, where items
        // are read from m_stream on demand; the stream must not be read elsewhere between MoveNext
        // calls.
        m_requests = null;
        m_count = @in.ReadInt();
        m_stream = @in;
        m_recognizeType = recognizeType;
    }
    public void Reset() {
    }
    public Object Current {
        get {
            // MoveNext has already advanced m_index, so the first item (index 1) maps to element
            // 0.
            if (m_requests != null) { return m_requests[m_index - 1]; }
            return m_current;
        }
    }
    public bool MoveNext() {
        // A zero count falls back to the loaded array's length; with no array either, the count
        // stays 0 and MoveNext returns false at once.
        if (m_count == 0) {
            m_count = (m_requests == null) ? 0 : m_requests.Length;
        }
        if ((++m_index) > m_count) { return false; }
        if (m_requests == null) {
            m_current = new OZDACItem();
            // recognizeType from Prepare chooses Read4 over Read3 for every streamed item.
            if (m_recognizeType) {
                m_current.Read4(m_stream);
            }
            else {
                m_current.Read3(m_stream);
            }
        }
        return true;
    }
    /// <summary>
    /// Returns this object itself, so every enumeration shares the same cursor.
    /// </summary>
    public IEnumerator GetEnumerator() {
        return this;
    }
    internal int Length {
        get {
            if (m_requests != null) {
                return m_requests.Length;
            }
            return m_count;
        }
    }
}
