/*
 * Holds protocol identifiers, the stream versions accepted when reading, and the settable current
 * stream version that address blocks start from.
 */
using System;

using oz.dm.sdm;

internal sealed class OZDSProtocolVersion
{
    public const String OZDP = "3.0.2003.07.24";
    public const String BUILD = "3.0";
    public static readonly int[] SupportedStreamings = new int[] { 2030, 2040 };
    private static int streaming = 2040;

    public static int Streaming
    {
        get { return streaming; }
        set { streaming = value; }
    }
}
