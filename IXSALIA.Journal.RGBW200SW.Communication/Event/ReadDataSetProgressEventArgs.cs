/*
 * Event data carrying the progress of reading data sets as a settable double.
 */
using System;

namespace IXSALIA.Journal.RGBW200SW.Communication.Event
{
    public class ReadDataSetProgressEventArgs : EventArgs
    {
        public ReadDataSetProgressEventArgs()
        {

        }

        public double Progress { get; set; }
    }
}
