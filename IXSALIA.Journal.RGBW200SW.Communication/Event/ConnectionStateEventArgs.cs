/*
 * Event data for a connection change, with a read-only flag telling whether the device is now
 * connected.
 */
using System;

namespace IXSALIA.Journal.RGBW200SW.Communication.Event
{
    public class ConnectionStateEventArgs : EventArgs
    {

        public readonly bool IsConnected;

        public ConnectionStateEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }
    }
}
