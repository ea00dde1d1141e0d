/*
 * Marked Serializable but declares no members, so an instance carries no settings.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class TCPClient
    {
    }
}
