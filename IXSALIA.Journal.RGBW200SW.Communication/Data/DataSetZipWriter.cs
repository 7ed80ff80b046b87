/*
 * Writes data sets into a new zip archive, with one semicolon-separated CSV entry per set. Write
 * replaces any file at the target path and builds each entry's text with GetDataSetAsCsvFile. Row
 * timestamps are derived from the set's start time and interval, and the first row also carries
 * the set's interval and averaging time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;

namespace IXSALIA.Journal.RGBW200SW.Communication.Data
{
    public class DataSetZipWriter
    {

        public DataSetZipWriter()
        {
        }

        public void Write(FileInfo zipFileInfo, IEnumerable<DataSet> dataSets)
        {
            if (dataSets == null)
            {
                throw new ArgumentNullException("zipFile");
            }

            // Deleting first makes ZipFile start an empty archive instead of opening the existing
            // file and adding to it.
            File.Delete(zipFileInfo.FullName);
            using (var zip = new ZipFile(zipFileInfo.FullName, Encoding.UTF8))
            {
                zip.BufferSize = 1024 * 1024 * 1024; // 1GiB
                zip.CodecBufferSize = 1024 * 1024 * 1024; // 1GiB
                // -1 turns off DotNetZip's parallel deflate, so entries are compressed on the
                // calling thread.
                zip.ParallelDeflateThreshold = -1;

                foreach (var dataSet in dataSets)
                {
                    // Entry names count from one: a set numbered 0 becomes 'Datensatz #1.csv'.
                    zip.AddEntry(
                            string.Format(
                                    "Datensatz #{0}.csv",
                                    dataSet.Number + 1
                                ),
                            GetDataSetAsCsvFile(dataSet)
                        );
                }

                zip.Save();
            }
        }

        private string GetDataSetAsCsvFile(DataSet dataSet)
        {
            var result = new StringBuilder();
            result.Append("Zeitstempel;R;G;B;W;Farbtemperatur (K); Beleuchtungsstärke (lux);;Intervallzeit (s);Integrationszeit des Sensors (ms)\n");

            var startTime = dataSet.StartTime;

            // Rows after the first need both a start time and a positive interval; a null or zero
            // interval makes this false.
            var hasStartTimeAndIsRegular = (startTime != null && dataSet.IntervalTimeInSeconds > 0);

            var dataTuples = dataSet.DataTuples.ToList();
            for (int i = 0; i < dataTuples.Count; i++)
            {
                var dataTuple = dataTuples[i];

                var firstLine = (i == 0);

                DateTime? timeOfRow = null;

                if (startTime != null)
                {
                    if (firstLine)
                    {
                        timeOfRow = startTime;
                    }
                    else if (hasStartTimeAndIsRegular)
                    {
                        // Row i is i intervals after the start: an interval of 60 and i = 3 give
                        // the start plus 180 seconds. Without a usable interval, later rows show
                        // '-'.
                        timeOfRow = startTime.Value + TimeSpan.FromSeconds(dataSet.IntervalTimeInSeconds.Value * i);
                    }
                }

                result.AppendFormat("{0};", timeOfRow == null ? "-" : FormatDateTime(timeOfRow.Value));

                if (!dataTuple.IsSensorError)
                {
                    result.AppendFormat("{0};{1};{2};{3};{4};{5}", FormatInt(dataTuple.R), FormatInt(dataTuple.G), FormatInt(dataTuple.B), FormatInt(dataTuple.W), FormatInt(dataTuple.ColorTemperature), FormatDouble(dataTuple.Illuminance));
                }
                else if (firstLine)
                {
                    // Sensor error rows contain only the timestamp cell; on the first row the value
                    // cells stay empty, so the interval and averaging time keep their columns.
                    result.Append(";;;;;");
                }

                if (firstLine)
                {
                    // The two separators leave the empty column that follows lux in the header,
                    // then interval and averaging time follow; a null value prints as an empty
                    // cell.
                    result.AppendFormat(";;{0};{1}", dataSet.IntervalTimeInSeconds, dataSet.AveragingTimeInMs);
                }

                result.Append("\n");
            }

            return result.ToString();
        }

        private static string FormatDateTime(DateTime dateTime)
        {
            return string.Format("{0:dd.MM.yyyy HH:mm:ss}", dateTime);
        }

        /// <summary>
        /// Missing values become empty cells rather than zero.
        /// </summary>
        private static string FormatInt(Nullable<int> number)
        {
            if (number == null)
            {
                return string.Empty;
            }
            else
            {
                return number.Value.ToString();
            }
        }

        /// <summary>
        /// Formats with the current culture, so the decimal separator follows the machine's locale.
        /// </summary>
        private static string FormatDouble(Nullable<double> number)
        {
            if (number == null)
            {
                return string.Empty;
            }
            else
            {
                return number.Value.ToString();
            }
        }

    }
}
