// Stand-in for the AForge.NET library: the types that the project's src/AForge interfaces name.
using System;

namespace AForge
{
    public struct IntPoint
    {
    }

    public class CommunicationBufferEventArgs : EventArgs
    {
    }
}

namespace AForge.Imaging
{
    public class Blob
    {
    }

    public class UnmanagedImage
    {
    }
}
