using oz.framework.db;
using oz.util;
using oz.util.error;

using System;
using oz.framework.io;
using oz.framework.cp.io;
using zCZ = RowDataReader;

internal abstract class IndexNode
{

    internal const int NoPosition = -1;
    /// <summary>
    /// Node Key. 자신 Node Id(= Node유일키 )
    ///
    /// </summary>
    protected int nodeKey;
    /// <summary>
    /// Node의 Row
    ///
    /// </summary>
    protected zOZ nodeRow;
    /// <summary>
    /// 삭제대상 Node의 경우 다음 Node를 가리킨다
    ///
    /// </summary>
    private IndexNode nextNode;

    /// <summary>
    /// Place Hold method
    /// </summary>
    internal abstract void Delete();

    /// <summary>
    /// Generic Method to return the id of the node.
    /// </summary>
    internal abstract int Key
    {
        set;
        get;
    }

    internal IndexNode Next {
        get { return nextNode; }
        set { nextNode = value; }
    }

    /// <summary>
    /// Generic method to return the row for this node.
    /// </summary>
    internal abstract zOZ GetRow();

    internal abstract IndexNode Left
    {
        get;
        set;
    }


    internal abstract IndexNode Right
    {
        get;
        set;
    }



    /// <summary>
    /// Get The offsets of the nodes
    /// <p>
    /// This is used for logging large transactions that can not be held in
    /// memory.
    /// </p>
    /// </summary>
    internal abstract IndexNode RightPointer {
        get;
    }


    /// <summary>
    /// Returns true or false indicating whether the node has a parent node.
    /// </summary>
    internal abstract bool IsRoot {
        get;
    }

    internal abstract IndexNode Parent {
        get;
        set;
    }

    internal abstract int Balance {
        get;
        set;
    }

    /// <summary>
    /// Returns true or false indicating whether the node is a leaf node.
    /// </summary>
    internal abstract bool From();



    internal abstract object[] Data {
        get;
    }

    /// <summary>
    /// Returns true or false indicating whether the supplied node is the same
    /// as this one. Needed for index reads.
    /// </summary>
    internal abstract bool Equals(IndexNode n);




    /// <summary>
    /// 데이터를 쓴다(out)
    /// ( 취소, Writes the node to disk. Usefull for Logging )
    /// </summary>
    /// <param name="output"></param>
    internal abstract void Write(zDZ output);

    /// <summary>
    /// Node Factory from Row
    ///
    /// Apr-20-2004 id가 들어가게 바꿨다.
    ///
    /// </summary>
    /// <param name="row"></param>
    /// <param name="id"></param>
    /// <param name="table"></param>
    internal static IndexNode GetNewNode(zOZ row, int id, zSZ table) {
        switch (table.IndexType) {
            case 0:
                return new zIZ(row);

            case 2:
                return new CachedNode((zhZ)row, id);

            case 1:
            default:
                return new zrZ((zhZ)row, id);
        }
    }

    /// <summary>
    /// Node Factory from File Stream
    /// </summary>
    /// <param name="row"></param>
    /// <param name="input"></param>
    /// <param name="id"></param>
    /// <param name="table"></param>
    internal static IndexNode GetNewNode(zOZ row, zCZ input, int id,  zSZ table) {
        switch (table.IndexType) {
            case 0:
                return new zIZ(row);

            case 2:
                return new CachedNode((zhZ)row, id);

            case 1:
            default:
                return new zrZ((zhZ)row, input, id);
        }

    }
}
/// <summary>
/// Description of the Class
///
/// </summary>
internal class RowHolder
{
    internal static int count = 0;
    internal static int createdCount = 0;

    internal Object[] data;
    internal RowHolder next;

    internal RowHolder() {
        createdCount++;
    }
}

/// <summary>
/// Specialized version of Node for table with cached indexes.
/// </summary>
internal class CachedNode : zIZ
{
    private int indexId;
    private zSZ table;
    private int rowPosition = -1;
    private int rightPosition = -1;


    /// <summary>
    /// Constructor declaration
    /// </summary>
    internal CachedNode(zhZ row) {
        table = ((zhZ) row).AssignedTable;
        if (((zhZ) row).Position == -1) {
            nodeRow = row;
            return;
        }
        rowPosition = ((zhZ) row).Position;
    }

    /// <summary>
    /// Constructor declaration with index id
    /// </summary>
    internal CachedNode(zhZ row, int id) : this(row) {
        indexId = id;
    }

    internal override void Delete() {
        nodeKey = -2;
        xVcQ = null;
        xTcQ = xUcQ = null;
        rightPosition = 0;
        table = null;
    }

    /// <summary>
    /// Method declaration
    /// </summary>
    internal override int Key {
        get {
            return (nodeRow == null)
                    ? rowPosition
                    : ((zhZ) nodeRow).Position;
        }
        set {
            rowPosition = value;
            nodeRow = null;
        }
    }

    /// <summary>
    /// Method declaration
    /// </summary>
    internal override zOZ GetRow() {
        if (nodeRow != null) {
            return nodeRow;
        }
        if (rowPosition == -1) {
            return null;
        }
        return table.GetRow(rowPosition);
    }

    /// <summary>
    /// Method declaration
    /// </summary>
    /// <param name="position"></param>
    /// <param name="id"></param>
    IndexNode findNode(int position, int id) {
        zOZ row = table.GetRow(position);
        if (row != null) {
            return (row.GetNode(id));
        }
        return null;
    }

    /// <summary>
    ///　Since Right is a soft reference, first the cached memory image is tried, followed
    ///  by disk image, which returns the Node.
    /// </summary>
    internal override IndexNode Right {
        get {
            if (xUcQ != null) {
                return xUcQ;
            }

            if (rightPosition == -1) {
                return null;
            }

            return findNode(rightPosition, indexId);
        }
        set {
            rightPosition = -1;
            xUcQ = value;
        }
    }

    internal override IndexNode RightPointer {
        get {
            return xUcQ;
        }
    }

    /// <summary>
    /// Method declaration
    /// </summary>
    /// <param name="offset"></param>
    internal void SetNextKey(int offset) {
        rightPosition = offset;
        xUcQ = null;
    }

    /// <summary>
    /// Returns the actual object array from the Row independent of whether this
    /// is in memory or only a reference to disk.
    /// </summary>
    internal override Object[] Data {
        get {
            return this.GetRow()
                .Data;
        }
    }

    /// <summary>
    /// Method declaration
    /// </summary>
    internal override bool Equals(IndexNode n) {
        return (this == n);
    }
}
