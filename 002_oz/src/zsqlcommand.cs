/*
 * Declares internal contracts used across the program: a named protocol exposing an input stream,
 * a keyed cache entry holding raw bytes, log packet fields and their formatter, an exception
 * handler, a positional typed stream reader, and a notification delegate.
 */
using System;

internal interface IDBProtocol
{
    String Name { get; }

    System.IO.Stream InputStream { get; }
}

internal interface ICacheEntry
{
    String CacheKey { get; }
    byte[] CacheData { get; }
}

internal interface ILogPacketFormat
{
    /// <summary>
    /// Takes the concrete OZLogPacket class rather than the ILogPacket interface below.
    /// </summary>
    String Format(com.jaltalin.log4oz.OZLogPacket packet);
}

/// <summary>
/// Only the start time, client address, HTTP objects and recent-log time and offset are settable
/// here; service, session, user, thread, connection and error details are read-only.
/// </summary>
internal interface ILogPacket
{
    long StartTime { get; set; }

    String ClientIP { get; set; }

    int ServiceCode { get; }

    String ServiceParameters { get; }

    int ServiceStatus { get; }

    String DBSessionIDs { get; }

    System.Web.HttpContext HttpContext { get; set; }

    System.Web.HttpRequest HttpRequest { get; set; }

    String UserName { get; }

    long RecentLogTime { get; set; }

    int RecentLogOffset { get; set; }

    oz.framework.cp.OZCPException ServiceError { get; }

    String ThreadName { get; }

    String DBConns { get; }
}

internal interface IExceptionHandler
{
    void HandleException(Exception ex);
}

internal interface IDbStream
{
    /// <summary>
    /// Exposes the current, next and total positions so callers can track progress alongside
    /// Available.
    /// </summary>
    int Position { get; }

    int NextPosition { get; }

    int Size { get; }

    int ReadType();

    String ReadString();

    int ReadInt();

    bool Available();

    object[] Read(oz.framework.db.DataType[] types);
}

internal delegate void NotifyEventHandler(object sender, zNdZ e);
