using System;

/// <summary>
/// Event data of NotifyEventHandler.
/// </summary>
internal class zNdZ : EventArgs
{
}
