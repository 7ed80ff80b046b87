/*
 * Holds one parsed data set: its number, a start timestamp split into six optional parts, interval
 * and averaging settings, and an ordered list of tuples filled through AddDataTuple. StartTime is
 * rebuilt from the six parts on every read, not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.Communication.Data
{
    public class DataSet
    {

        private static readonly ILogger logger = LoggingFactory.GetLogger<DataSet>();

        /// <summary>
        /// Keeps insertion order, so tuples stay in the order the reader meets them.
        /// </summary>
        private readonly IList<DataTuple> dataTuples = new List<DataTuple>();

        public DataSet()
        {
        }

        public IEnumerable<DataTuple> DataTuples
        {
            // Returns a copy, so callers can enumerate while the list is still being filled and
            // cannot change the set's own list.
            get { return dataTuples.ToList(); }
        }

        public int Number { get; set; }

        public Nullable<int> Year { get; set; }

        public Nullable<int> Month { get; set; }

        public Nullable<int> Day { get; set; }

        public Nullable<int> Hour { get; set; }

        public Nullable<int> Minute { get; set; }

        public Nullable<int> Second { get; set; }

        public Nullable<DateTime> StartTime
        {
            get { return GenerateStartTime(); }
        }

        public Nullable<int> IntervalTimeInSeconds { get; set; }

        public Nullable<int> AveragingTimeInMs { get; set; }

        public void AddDataTuple(DataTuple dataTuple)
        {
            dataTuples.Add(dataTuple);
        }

        /// <summary>
        /// Returns null when any of the six parts is missing, or when DateTime rejects the
        /// combination, such as Month 13 or Day 31 with Month 4; the second case is also logged as
        /// a warning.
        /// </summary>
        private Nullable<DateTime> GenerateStartTime()
        {
            if (Year == null ||
                Month == null ||
                Day == null ||
                Hour == null ||
                Minute == null ||
                Second == null)
            {
                return null;
            }

            try
            {
                return new DateTime(Year.Value, Month.Value, Day.Value, Hour.Value, Minute.Value, Second.Value);
            }
            catch (Exception e)
            {
                logger.Warn(string.Format("cannot generate start time of data set (year = {0}, month = {1}, day = {2}, hour = {3}, minute = {4}, second = {5})", Year.Value, Month.Value, Day.Value, Hour.Value, Minute.Value, Second.Value), e);
                return null;
            }
        }

    }
}
