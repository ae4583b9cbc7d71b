/*
 * Builds a small logger session in memory and turns it into a summary PDF. It fills three channels
 * of twelve readings taken ten minutes apart, with channel 3 computed from channels 1 and 2 at
 * each step. It also sets alarm limits for two channels, gives each channel a title, and draws a
 * line graph of the channel 1 readings. All of these are passed to SummaryReport.createSummary,
 * and the bytes of the returned stream are written to disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;

namespace Example
{
    // Fills a small logger session, draws its graph and writes the summary PDF to the path given
    // as the first argument (summary.pdf when none is given).
    class Program
    {
        static void Main(string[] args)
        {
            // A relative path such as the default is resolved against the current working
            // directory.
            string path = args.Length > 0 ? args[0] : "summary.pdf";
            // Seconds between readings: each row's time is start plus i × 600 s, and the same
            // value goes to createSummary, so the timestamps' spacing and the stated rate agree.
            int sampleRate = 600;
            DateTime start = new DateTime(2026, 3, 2, 8, 0, 0);

            DataTable readings = new DataTable();
            readings.Columns.Add("Channel", typeof(int));
            readings.Columns.Add("Reading", typeof(double));
            readings.Columns.Add("ReadingDateTime", typeof(DateTime));
            readings.Columns.Add("ChannelUnit", typeof(string));
            double[] temperatures = { 4.2, 4.8, 5.5, 6.9, 8.4, 8.9, 7.1, 5.0, 3.6, 1.8, 1.5, 2.7 };
            for (int i = 0; i < temperatures.Length; i++)
            {
                DateTime at = start.AddSeconds(i * sampleRate);
                // Humidity rises by 2 each step, from 55 to 77. It reaches channel 2's 75 high
                // limit at i = 10, which the report counts as triggered.
                double humidity = 55 + 2 * i;
                readings.Rows.Add(1, temperatures[i], at, "°C");
                readings.Rows.Add(2, humidity, at, "%RH");
                // Dew point from temperature and relative humidity (Magnus formula).
                double gamma = Math.Log(humidity / 100) + 17.62 * temperatures[i] / (243.12 + temperatures[i]);
                // Worked for i = 0 (4.2 °C, 55 %RH): gamma ≈ −0.5978 + 0.2992 = −0.2986, and
                // 243.12 × −0.2986 / 17.9186 ≈ −4.05, stored as −4.1 °C.
                readings.Rows.Add(3, Math.Round(243.12 * gamma / (17.62 - gamma), 1), at, "°C");
            }

            DataTable alarmSettings = new DataTable();
            alarmSettings.Columns.Add("Channel", typeof(int));
            alarmSettings.Columns.Add("LowAlarm", typeof(double));
            alarmSettings.Columns.Add("HighAlarm", typeof(double));
            alarmSettings.Rows.Add(1, 2.0, 8.0);
            // DBNull leaves channel 2's low limit unset, and the report shows it as Not Set.
            // Channel 3 has no settings row at all.
            alarmSettings.Rows.Add(2, DBNull.Value, 75.0);

            // Keyed by channel, each inner dictionary holds one entry mapping the channel's title
            // to whether its mean kinetic temperature is shown. Here only channel 1 asks for it.
            Dictionary<int, Dictionary<string, bool>> channelInfo = new Dictionary<int, Dictionary<string, bool>>();
            channelInfo.Add(1, new Dictionary<string, bool> { { "Air Temperature", true } });
            channelInfo.Add(2, new Dictionary<string, bool> { { "Humidity", false } });
            channelInfo.Add(3, new Dictionary<string, bool> { { "Dew Point", false } });

            Bitmap graph = new Bitmap(800, 300);
            using (Graphics g = Graphics.FromImage(graph))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Gray, 0, 0, 799, 299);
                PointF[] line = new PointF[temperatures.Length];
                for (int i = 0; i < temperatures.Length; i++)
                {
                    // x spreads the points evenly from 20 (i = 0) to 780 (i = 11). y is 280 − 25 ×
                    // reading, so 4.2 lands at 175 and 8.9 at 57.5. The division needs at least
                    // two readings.
                    line[i] = new PointF(20 + i * 760f / (temperatures.Length - 1), 280 - (float)temperatures[i] * 25);
                }
                g.DrawLines(new Pen(Color.Red, 2), line);
            }

            // Argument order matches the tests' Session.Render. One decimal place is used, so
            // readings show one place and calculated figures show two.
            MemoryStream pdf = SummaryReport.SummaryReport.createSummary("Cold Store 1", "EL21-0042", sampleRate, readings,
                channelInfo, alarmSettings, graph, 83144.72, 1, null, "Immediate", "Stop", null, "EL", "March delivery");
            // ToArray copies the whole buffer whatever the stream's position is.
            File.WriteAllBytes(path, pdf.ToArray());
            Console.WriteLine("Wrote " + path);
        }
    }
}
