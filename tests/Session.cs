/*
 * Builds, column for column, the tables createSummary reads: readings, alarm settings, channel
 * info and optional signatures. It fills them through chainable Channel and Limits calls. Render
 * calls createSummary under the session's culture, with defaults for every other argument. Pdf
 * then opens the resulting bytes and extracts each page's Tj-drawn strings in drawing order, which
 * the tests slice by label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using iTextSharp.text.pdf;
using Xunit;

// createSummary keeps its rate names and decimal places in statics, so reports are made one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SummaryReport.Tests
{
    // A logger session in the tables that createSummary reads, rendered as a caller would and read
    // back as the strings that each page shows, in drawing order.
    class Session
    {
        /// <summary>
        /// A fixed start keeps every expected timestamp in the tests constant.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2026, 3, 2, 8, 0, 0);
        /// <summary>
        /// Seconds. Channel(values) reads this when computing offsets, so it must be set before
        /// channels are added, as the object initializers do.
        /// </summary>
        public int SampleRate = 60;
        public DataTable Readings = new DataTable();
        public DataTable AlarmSettings = new DataTable();
        public Dictionary<int, Dictionary<string, bool>> ChannelInfo = new Dictionary<int, Dictionary<string, bool>>();
        /// <summary>
        /// Null unless a test builds a table; it is passed to createSummary as it stands.
        /// </summary>
        public DataTable Signatures;
        /// <summary>
        /// Applied to the current thread only while Render runs.
        /// </summary>
        public CultureInfo Culture = CultureInfo.InvariantCulture;

        public Session()
        {
            Readings.Columns.Add("Channel", typeof(int));
            Readings.Columns.Add("Reading", typeof(double));
            Readings.Columns.Add("ReadingDateTime", typeof(DateTime));
            Readings.Columns.Add("ChannelUnit", typeof(string));
            AlarmSettings.Columns.Add("Channel", typeof(int));
            AlarmSettings.Columns.Add("LowAlarm", typeof(double));
            AlarmSettings.Columns.Add("HighAlarm", typeof(double));
        }

        // One reading a sample from Start on.
        public Session Channel(int channel, string title, string unit, params double[] values)
        {
            // Reading i is placed at i × SampleRate seconds: 4,5,6 at 60 s become 0, 60 and 120.
            // Mean kinetic temperature is off.
            return Channel(channel, title, unit, false, values.Select((v, i) => Tuple.Create(i * SampleRate, v)).ToArray());
        }

        public Session Channel(int channel, string title, string unit, bool showMeanKinetic, params Tuple<int, double>[] secondsAndValues)
        {
            // The indexer replaces the title of a channel added twice, but the readings accumulate
            // under it.
            ChannelInfo[channel] = new Dictionary<string, bool> { { title, showMeanKinetic } };
            foreach (Tuple<int, double> reading in secondsAndValues)
            {
                Readings.Rows.Add(channel, reading.Item2, Start.AddSeconds(reading.Item1), unit);
            }
            return this;
        }

        public Session Limits(int channel, double? low, double? high)
        {
            // The object casts let ?? mix double? with DBNull, so a null limit is stored as
            // DBNull. Rows append, and RuleTests show only the first row per channel counts.
            AlarmSettings.Rows.Add(channel, (object)low ?? DBNull.Value, (object)high ?? DBNull.Value);
            return this;
        }

        public Pdf Render(string name = "Cold Store", string serial = "EL-7", int noDps = 1, string startMode = "",
            string memoryFull = "", string logoType = "EL", string session = "", Bitmap logo = null, string documentId = "",
            string approval = "", string dateFormat = "yyyy-MM-dd", string timeFormat = "HH:mm:ss", Bitmap graph = null)
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = Culture;
            try
            {
                // A 40×20 bitmap stands in when no graph is given, so image-width checks can tell
                // it from logos. Arguments follow createSummary's positional order.
                MemoryStream summary = SummaryReport.createSummary(name, serial, SampleRate, Readings, ChannelInfo, AlarmSettings,
                    graph ?? new Bitmap(40, 20), 83144.72, noDps, null, startMode, memoryFull, Signatures, logoType, session, logo,
                    documentId, approval, dateFormat, timeFormat);
                return new Pdf(summary.ToArray());
            }
            finally
            {
                // Restored in finally so a throwing render cannot leak the culture into later
                // tests.
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }

    class Pdf
    {
        public readonly PdfReader Reader;
        public readonly List<List<string>> Pages = new List<List<string>>();
        public readonly List<string> Shown;

        public Pdf(byte[] bytes)
        {
            Reader = new PdfReader(bytes);
            for (int page = 1; page <= Reader.NumberOfPages; page++)
            {
                // Latin-1 maps every byte to exactly one char, so the content stream's bytes
                // survive as text for the regex.
                string content = Encoding.GetEncoding("ISO-8859-1").GetString(Reader.GetPageContent(page));
                // Matches each literal (...) string drawn with the Tj operator, allowing escaped
                // characters inside, then unescapes each pair by keeping the character after the
                // backslash.
                Pages.Add(Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)Tj")
                    .Cast<Match>().Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")).ToList());
            }
            // All pages flattened in page order.
            Shown = Pages.SelectMany(p => p).ToList();
        }

        // The count strings shown from the first one that equals first.
        public List<string> From(string first, int count)
        {
            // Only the first match counts. A missing label gives an empty list, so assertions fail
            // on content instead of throwing, and Take returns fewer items near the end.
            int at = Shown.IndexOf(first);
            return at < 0 ? new List<string>() : Shown.Skip(at).Take(count).ToList();
        }

        // The widths of the images drawn on a page.
        public List<int> ImageWidths(int page)
        {
            // Reads the page's Resources/XObject dictionary and each entry's Width, so every
            // XObject on the page is listed.
            PdfDictionary xObjects = Reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            return xObjects.Keys.Cast<PdfName>()
                .Select(key => ((PdfDictionary)PdfReader.GetPdfObject(xObjects.Get(key))).GetAsNumber(PdfName.Width).IntValue)
                .ToList();
        }
    }
}
