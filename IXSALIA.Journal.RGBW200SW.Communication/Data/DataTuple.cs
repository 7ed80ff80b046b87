/*
 * Holds one reading from a data set: four channel counts, colour temperature and illuminance, each
 * null when missing, plus a flag for a sensor-error line.
 */
using System;

namespace IXSALIA.Journal.RGBW200SW.Communication.Data
{
    public class DataTuple
    {

        public DataTuple()
        {
        }

        public Nullable<int> R { get; set; }

        public Nullable<int> G { get; set; }

        public Nullable<int> B { get; set; }

        public Nullable<int> W { get; set; }

        public Nullable<int> ColorTemperature { get; set; }

        public Nullable<double> Illuminance { get; set; }

        public bool IsSensorError { get; set; }

    }
}
