/*
 * Parses the text a device sends into DataSet objects, fed chunk by chunk through Read. Each chunk
 * is decoded, added to a raw copy and split into complete lines, and any trailing partial line
 * waits for the next call. Each relevant line drives a state machine held in nextLineExpectation:
 * a title line opens a data set, seven numeric lines fill its header, and tuple lines follow until
 * another title or the end marker, which sets IsFinished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.Communication.Data
{

    public class DataSetReader
    {

        /// <summary>
        /// States of the line parser, in the order a data set's lines arrive; NewDataSetOrTuple
        /// repeats until a title or end line appears.
        /// </summary>
        private enum NextLineExpectation
        {

            NewDataSet,

            DataSetYear,
            DataSetMonth,
            DataSetDay,
            DataSetHour,
            DataSetMinute,
            DataSetSecond,

            DataSetInterval,
            DataSetSensorConfiguration,

            NewDataSetOrTuple

        }

        private const string RGBW200DatasetTitle = "RGBW200 Dataset";

        private const string RGBW200DataEnd = "----- End -----";

        private NextLineExpectation nextLineExpectation;

        /// <summary>
        /// Added to the year line, so a device value of 23 is stored as 2023.
        /// </summary>
        private const int YearOffset = 2000;

        private static readonly ILogger logger = LoggingFactory.GetLogger<DataSetReader>();

        /// <summary>
        /// Every decoded chunk, kept unparsed, so RawDataAsString shows exactly what arrived,
        /// including lines the parser skipped.
        /// </summary>
        private readonly StringBuilder rawDataAsString = new StringBuilder();

        private IList<DataSet> dataSets;

        public DataSetReader()
        {
            dataSets = new List<DataSet>();
            previousUncompletedLine = "";
            nextLineExpectation = NextLineExpectation.NewDataSet;
        }

        public IEnumerable<DataSet> DataSets
        {
            get { return dataSets.ToList(); }
        }

        public int AmountOfReadDataTuples
        {
            // Counts tuples across all sets parsed so far; each access copies the set list and
            // every tuple list.
            get { return DataSets.Sum(x => x.DataTuples.Count()); }
        }

        /// <summary>
        /// Text after the last newline seen so far; it is put in front of the next chunk so a line
        /// split across two reads is parsed once, whole.
        /// </summary>
        private string previousUncompletedLine;

        public string RawDataAsString
        {
            get { return rawDataAsString.ToString(); }
        }

        public bool IsFinished { get; private set; }

        private DataSet currentDataSet;

        public void Read(IEnumerable<byte> bytes)
        {
            var dataAsString = Encoding.UTF8.GetString(bytes.ToArray());
            rawDataAsString.Append(dataAsString);

            var completeData = previousUncompletedLine + dataAsString;

            // Only text up to the last newline is parsed. Example: carried 'RGB' plus the chunk
            // 'W200 Dataset 1\n12' gives the line 'RGBW200 Dataset 1' and keeps '12' for later.
            var indexOfLastCompleteLine = completeData.LastIndexOf('\n');
            // No newline yet, so the whole text waits for the next chunk.
            if (indexOfLastCompleteLine == -1)
            {
                previousUncompletedLine = completeData;
                return;
            }

            if (completeData.Length == indexOfLastCompleteLine + 1)
            {
                previousUncompletedLine = "";
            }
            else
            {
                previousUncompletedLine = completeData.Substring(indexOfLastCompleteLine + 1);
            }

            // The last newline itself is cut off, so Split does not yield an empty final line for
            // it.
            var completeLines = completeData.Substring(0, indexOfLastCompleteLine);
            var lines = completeLines.Split('\n');
            foreach (var line in lines)
            {
                if (!IsLineRelevant(line))
                {
                    continue;
                }

                // Header lines are taken strictly in order; a value that fails to parse is stored
                // as null and the state still advances, so later lines keep their places.
                switch (nextLineExpectation)
                {
                    case NextLineExpectation.NewDataSet:
                        ReadNewDataSetLine(line);
                        break;

                    case NextLineExpectation.DataSetYear:
                        currentDataSet.Year = ReadIntFromLine(line) + YearOffset;
                        nextLineExpectation = NextLineExpectation.DataSetMonth;
                        break;

                    case NextLineExpectation.DataSetMonth:
                        currentDataSet.Month = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetDay;
                        break;

                    case NextLineExpectation.DataSetDay:
                        currentDataSet.Day = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetHour;
                        break;

                    case NextLineExpectation.DataSetHour:
                        currentDataSet.Hour = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetMinute;
                        break;

                    case NextLineExpectation.DataSetMinute:
                        currentDataSet.Minute = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetSecond;
                        break;

                    case NextLineExpectation.DataSetSecond:
                        currentDataSet.Second = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetInterval;
                        break;

                    case NextLineExpectation.DataSetInterval:
                        currentDataSet.IntervalTimeInSeconds = ReadIntFromLine(line);
                        nextLineExpectation = NextLineExpectation.DataSetSensorConfiguration;
                        break;

                    case NextLineExpectation.DataSetSensorConfiguration:
                        // The line holds a configuration code, which is mapped to milliseconds
                        // below.
                        var sensorConfiguration = ReadIntFromLine(line);
                        currentDataSet.AveragingTimeInMs = GetAveragingTimeInMsFromSensorConfiguration(sensorConfiguration);
                        nextLineExpectation = NextLineExpectation.NewDataSetOrTuple;
                        break;

                    case NextLineExpectation.NewDataSetOrTuple:
                        // A title here starts a new set; the previous set stays in dataSets as it
                        // is.
                        if (IsLineDatasetTitle(line))
                        {
                            ReadNewDataSetLine(line);
                        }
                        else if (IsEnd(line))
                        {
                            IsFinished = true;
                        }
                        else
                        {
                            var dataTuple = ReadDataTupleFromLine(line);
                            currentDataSet.AddDataTuple(dataTuple);
                        }
                        break;

                }
            }
        }

        private static bool IsLineDatasetTitle(string line)
        {
            return line.Contains(RGBW200DatasetTitle);
        }

        private static bool IsEnd(string line)
        {
            return line.Contains(RGBW200DataEnd);
        }

        /// <summary>
        /// Empty lines, a lone 'R' and the dashed separator are dropped before the state machine
        /// sees them, so they never take a header slot or become a tuple.
        /// </summary>
        private static bool IsLineRelevant(string line)
        {
            if (string.IsNullOrEmpty(line) ||
                line == "R" ||
                line == "---------------")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// On failure, logs the line and the current state and returns null; a null line, passed
        /// for a name without a value, fails the same way.
        /// </summary>
        private Nullable<int> ReadIntFromLine(string line)
        {
            int result;
            if (int.TryParse(line, out result))
            {
                return result;
            }
            else
            {
                logger.Error(string.Format("could not read int from line (line = {0}, nextLineExpectation = {1})", line, nextLineExpectation));
                return null;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so '12.5' reads as 12.5 whatever the machine's
        /// locale; NumberStyles.Any also accepts signs, group separators and currency symbols.
        /// </summary>
        private Nullable<double> ReadDoubleFromLine(string line)
        {
            double result;
            if (double.TryParse(line, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            else
            {
                logger.Error(string.Format("could not read double from line (line = {0})", line));
                return null;
            }
        }

        /// <summary>
        /// Codes 0 to 5 double the time from 40 ms, so code 3 gives 320 ms; any other code, or a
        /// missing one, yields null.
        /// </summary>
        private static Nullable<int> GetAveragingTimeInMsFromSensorConfiguration(Nullable<int> sensorConfiguration)
        {
            if (sensorConfiguration == null)
            {
                return null;
            }

            switch (sensorConfiguration.Value)
            {
                case 0: return 40;
                case 1: return 80;
                case 2: return 160;
                case 3: return 320;
                case 4: return 640;
                case 5: return 1280;
                default: return null;
            }
        }

        /// <summary>
        /// Throws when the line is not a title, which ends the current Read call with an exception.
        /// </summary>
        private void ReadNewDataSetLine(string line)
        {
            if (!line.Contains(RGBW200DatasetTitle))
            {
                throw new InvalidOperationException("response from device is invalid: " + line);
            }

            // The set number is the text after the last space, so 'RGBW200 Dataset 4' gives 4;
            // int.TryParse accepts the leading space kept by Substring. A number that cannot be
            // read becomes -1 and is logged.
            var indexOfWhitespace = line.LastIndexOf(' ');
            var numberInString = line.Substring(indexOfWhitespace);

            int numberOfDataSet;
            if (!int.TryParse(numberInString, out numberOfDataSet))
            {
                logger.Error(string.Format("cannot get number from data set ({0})", line));
                numberOfDataSet = -1;
            }

            currentDataSet = new DataSet()
            {
                Number = numberOfDataSet
            };
            dataSets.Add(currentDataSet);
            nextLineExpectation = NextLineExpectation.DataSetYear;
        }

        /// <summary>
        /// A line reading exactly 'Sensor Error' yields a tuple with no values and IsSensorError
        /// set; any other line is read as name/value pairs.
        /// </summary>
        private DataTuple ReadDataTupleFromLine(string line)
        {
            var dataTuple = new DataTuple();

            var lineIsSensorError = line == "Sensor Error";
            if (lineIsSensorError)
            {
                dataTuple.IsSensorError = true;
            }
            else
            {
                dataTuple.IsSensorError = false;

                // Splitting on ': ' and then on spaces flattens the pairs. Example: 'R: 12 G: 34'
                // becomes 'R', '12 G', '34' and then 'R', '12', 'G', '34'.
                var valuesInLineAsPair = line.Split(new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
                var valuesInLine = valuesInLineAsPair.SelectMany(x => x.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)).ToList();

                // Names sit at even indexes and their values at the next odd one; a trailing name
                // with no value passes null, which parses to null and is logged.
                for (int i = 0; i < valuesInLine.Count; i+= 2)
                {
                    var valueName = valuesInLine[i];

                    string value = null;
                    if (i + 1 < valuesInLine.Count)
                    {
                        value = valuesInLine[i + 1];
                    }

                    switch (valueName)
                    {
                        case "R":
                            dataTuple.R = ReadIntFromLine(value);
                            break;

                        case "G":
                            dataTuple.G = ReadIntFromLine(value);
                            break;

                        case "B":
                            dataTuple.B = ReadIntFromLine(value);
                            break;

                        case "W":
                            dataTuple.W = ReadIntFromLine(value);
                            break;

                        case "CCT":
                            dataTuple.ColorTemperature = ReadIntFromLine(value);
                            break;

                        case "AL":
                            dataTuple.Illuminance = ReadDoubleFromLine(value);
                            break;

                        // Unknown names are logged and skipped, leaving that property null;
                        // parsing goes on with the next pair.
                        default:
                            logger.Warn("unknown value type in data tuple: " + valueName);
                            break;
                    }

                }
            }

            return dataTuple;

        }

    }

}
