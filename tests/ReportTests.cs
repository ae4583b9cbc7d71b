/*
 * Runs createSummary end to end through Session and Pdf. Each test builds a session, renders it
 * and compares a run of drawn strings, found from a label with From, against exact expected text.
 * The expectations therefore fix both what the report says and the order in which labels and
 * values are drawn, with paired low/high columns interleaved row by row. ImageWidths checks which
 * images land on which page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;

namespace SummaryReport.Tests
{
    // One test a job of createSummary, each read from what the PDF shows.
    public class ReportTests
    {
        /// <summary>
        /// Channel 1 readings of 4, 5 and 6 at 0, 60 and 120 s, with no limits. Most tests start
        /// from this.
        /// </summary>
        static Session Air()
        {
            return new Session().Channel(1, "Air", "°C", 4, 5, 6);
        }

        [Fact]
        public void Header_shows_the_logger_the_session_the_document_and_the_approval()
        {
            // For this logo type the header reads "Serial Number" and "Logger Name"; the optional
            // document ID and approval follow the session name.
            Pdf el = Air().Render(name: "Cold Store", serial: "EL-7", session: "March", documentId: "DOC-12", approval: "Approved by QA");
            Assert.Equal(new[] { "Summary Report", "Serial Number", "EL-7", "Logger Name", "Cold Store", "Session", "March",
                "Document ID", "DOC-12", "Approved by QA", "First Reading" }, el.Shown.Take(11));

            // The "WiFi" logo type relabels the rows as "Mac Address" and "Device Name". Empty
            // session, document ID and approval strings add nothing.
            Pdf wifi = Air().Render(name: "Fridge", serial: "AA:BB:CC", logoType: "WiFi");
            Assert.Equal(new[] { "Summary Report", "Mac Address", "AA:BB:CC", "Device Name", "Fridge", "First Reading" }, wifi.Shown.Take(6));
            // With no logo bitmap passed, no 37-pixel-wide image is drawn on page 1.
            Assert.DoesNotContain(37, wifi.ImageWidths(1));

            // A name holding the address in other case ("aa:bb:cc" against "AA:BB:CC") drops the
            // Device Name row, and the given 37-wide logo is drawn.
            Pdf named = Air().Render(name: "Fridge aa:bb:cc", serial: "AA:BB:CC", logoType: "WiFi", logo: new Bitmap(37, 20));
            Assert.Equal(new[] { "Summary Report", "Mac Address", "AA:BB:CC", "First Reading" }, named.Shown.Take(4));
            Assert.Contains(37, named.ImageWidths(1));
        }

        [Fact]
        public void Alarm_status_is_triggered_by_a_reading_that_reaches_a_limit()
        {
            // Limits of 3.9 and 6.1 sit just outside the readings 4–6, so nothing triggers.
            Assert.Equal("Not Triggered", Air().Limits(1, 3.9, 6.1).Render().From("Alarm", 2)[1]);
            // A reading equal to a limit (4 against a low of 4) triggers the alarm, and so does 6
            // against a high of 6 on the next line.
            Assert.Equal("Triggered", Air().Limits(1, 4, null).Render().From("Alarm", 2)[1]);
            Assert.Equal("Triggered", Air().Limits(1, null, 6).Render().From("Alarm", 2)[1]);
            // With no settings row for the channel, the status is Not Set rather than Not
            // Triggered.
            Assert.Equal("Not Set", Air().Render().From("Alarm", 2)[1]);
        }

        [Fact]
        public void Session_details_show_the_readings_the_rate_and_how_the_logger_ran()
        {
            Pdf pdf = Air().Render(startMode: "Immediate", memoryFull: "Overwrite");
            // Three readings 60 s apart: the first is at 08:00:00 and the last at 08:02:00, so the
            // elapsed time is 2m. The 60 s rate is shown by its name.
            Assert.Equal(new[] { "First Reading", "08:00:00 2026-03-02", "Alarm", "Not Set", "Last Reading", "08:02:00 2026-03-02",
                "Logging Rate", "1 Minute", "Elapsed Time", "2m", "Start Mode", "Immediate", "Total Readings", "3",
                "When Memory Full", "Overwrite" }, pdf.From("First Reading", 16));

            // A 45 s rate has no name, so it shows as "45 seconds". Three readings span 90 s,
            // shown as "1m, 30s".
            Session unlisted = new Session { SampleRate = 45 }.Channel(1, "Air", "°C", 4, 5, 6);
            Assert.Equal(new[] { "Logging Rate", "45 seconds", "Elapsed Time", "1m, 30s" }, unlisted.Render().From("Logging Rate", 4));
        }

        [Fact]
        public void Sign_off_box_shows_who_signed_and_when_or_N_A()
        {
            Session session = Air();
            session.Signatures = new DataTable();
            foreach (string step in new[] { "InitialisedBy", "StoppedBy", "ApprovedBy" })
            {
                session.Signatures.Columns.Add(step, typeof(string));
                session.Signatures.Columns.Add(step + "Company", typeof(string));
                session.Signatures.Columns.Add(step + "Date", typeof(DateTime));
            }
            // Each step needs three columns: the name, name + "Company" and name + "Date". An
            // empty table shows N/A for every field.
            Assert.Equal(new[] { "Initialised By", "N/A", "Company", "N/A", "Date/Time", "N/A" }, session.Render().From("Initialised By", 6));

            session.Signatures.Rows.Add("Ann Lee", "Acme", new DateTime(2026, 3, 2, 14, 5, 9), DBNull.Value, DBNull.Value, DBNull.Value,
                "Bo Park", "Labs Ltd", new DateTime(2026, 3, 3, 9, 0, 0));
            // DBNull fields show N/A. Signature times use a 12-hour clock and day/month/year,
            // independent of the report's own date and time formats.
            Assert.Equal(new[] { "Initialised By", "Ann Lee", "Company", "Acme", "Date/Time", "2:05:09 PM 02/03/2026",
                "Stopped By", "N/A", "Company", "N/A", "Date/Time", "N/A",
                "Approved By", "Bo Park", "Company", "Labs Ltd", "Date/Time", "9:00:00 AM 03/03/2026" }, session.Render().From("Initialised By", 18));
        }

        [Fact]
        public void Channel_block_shows_the_statistics_and_both_alarms()
        {
            // Air minutes 0–7 read 4,1,5,1,1,6,9,9 with limits 1 and 9. The low runs are minute 1
            // and minutes 3–4, giving 2 occurrences, 3m in total and a longest of 2m. The high run
            // is minutes 6–7, giving 1 occurrence and 2m. Low values come before high in each
            // pair.
            Session session = new Session().Channel(1, "Air", "°C", 4, 1, 5, 1, 1, 6, 9, 9).Limits(1, 1, 9)
                .Channel(2, "Door", "%", 10, 20, 30, 40, 50, 60, 70, 80).Limits(2, null, 90)
                .Channel(4, "Shelf", "%", 10, 20, 30, 40, 50, 60, 70, 80);
            Pdf pdf = session.Render();
            // The average is 36/8 = 4.50. The squared deviations sum to 80, and √(80/8) = 3.16, a
            // population deviation. The minimum tie at 1 takes the earliest time, 08:01.
            Assert.Equal(new[] { "Air", "Low Alarm", "1.0°C", "High Alarm", "9.0°C",
                "Minimum", "Alarm Occurrences", "Alarm Occurrences", "1.0°C", "  08:01:00 2026-03-02", "2", "1",
                "Maximum", "Total time in alarm", "Total time in alarm", "9.0°C", "  08:06:00 2026-03-02", "3m", "2m",
                "Average Reading", "First Alarm Triggered", "First Alarm Triggered", "4.50°C", "08:01:00 2026-03-02", "08:06:00 2026-03-02",
                "Standard Deviation", "Longest Alarm", "Longest Alarm", "3.16°C", "2m", "2m" }, pdf.From("Air", 31));
            // Only a high limit is set, so the low side shows Not Set.
            Assert.Equal(new[] { "Door", "Low Alarm", "Not Set", "High Alarm", "90.0%" }, pdf.From("Door", 5));
            Assert.Equal(new[] { "0", "0" }, pdf.From("Door", 12).Skip(10));
            List<string> shelf = pdf.From("Shelf", 12);
            // Shelf has no settings row while other channels do, so its counts show 0.
            Assert.Equal(new[] { "Not Set", "Not Set", "0", "0" }, new[] { shelf[2], shelf[4], shelf[10], shelf[11] });
            // With no alarm ever raised, both longest-alarm values show N/A.
            Assert.Equal(new[] { "N/A", "N/A" }, pdf.From("Door", 31).Skip(29));

            session.AlarmSettings.Rows.Clear();
            List<string> unset = session.Render().From("Door", 31);
            // Once the settings table has no rows at all, the counts show N/A instead of 0.
            Assert.Equal(new[] { "Not Set", "Not Set", "N/A", "N/A" }, new[] { unset[2], unset[4], unset[10], unset[11] });
        }

        [Fact]
        public void Mean_kinetic_temperature_is_shown_when_the_channel_asks_for_it()
        {
            Session celsius = new Session().Channel(1, "Air", "°C", true, Tuple.Create(0, 25.0), Tuple.Create(60, 25.0));
            // With the flag set, the mean kinetic temperature is drawn in place of the first-alarm
            // time, after the average.
            Assert.Equal(new[] { "25.00°C", "25.00°C" }, celsius.Render().From("First Alarm Triggered", 4).Skip(2));

            // 50 °F and 104 °F are 10 °C and 40 °C, whose mean kinetic temperature is 33.66 °C.
            Session fahrenheit = new Session().Channel(1, "Air", "°F", true, Tuple.Create(0, 50.0), Tuple.Create(60, 104.0));
            // The average is (50 + 104)/2 = 77.00. The mean kinetic value is converted back to the
            // channel's °F unit.
            Assert.Equal(new[] { "77.00°F", "92.60°F" }, fahrenheit.Render().From("First Alarm Triggered", 4).Skip(2));
        }

        [Fact]
        public void Dew_point_block_shows_its_statistics()
        {
            Pdf pdf = Air().Channel(3, "Dew point", "°C", 2, -1, 3, 0).Render();
            // Channel 3 gets the fixed heading "Dew Point" whatever its title, and has no alarm
            // columns. The readings 2,−1,3,0 give a mean of 1.00 and a deviation of √(10/4) =
            // 1.58.
            Assert.Equal(new[] { "Dew Point", "Minimum", "Maximum", "-1.0°C", "  08:01:00 2026-03-02", "3.0°C", "  08:02:00 2026-03-02",
                "Average Reading", "Standard Deviation", "1.00°C", "1.58°C" }, pdf.From("Dew Point", 11));
        }

        [Fact]
        public void Channel_blocks_past_the_page_bottom_go_on_a_second_page_before_the_graph()
        {
            Session session = Air();
            for (int channel = 2; channel <= 6; channel++)
            {
                session.Channel(channel, "Channel " + channel, "°C", 1, 2, 3);
            }
            Pdf pdf = session.Render(graph: new Bitmap(321, 120));
            // Six channel blocks fill past the first page's bottom, so the sixth block starts page
            // 2. The 321-wide graph follows it there.
            Assert.Equal(2, pdf.Reader.NumberOfPages);
            Assert.Contains("Channel 5", pdf.Pages[0]);
            Assert.Equal("Channel 6", pdf.Pages[1][0]);
            Assert.Contains(321, pdf.ImageWidths(2));
        }

        [Fact]
        public void Dates_follow_the_given_formats_and_show_a_bad_pattern_s_message()
        {
            // The time pattern comes first, then the date pattern, separated by a space.
            Assert.Equal("08:00 02.03.26", Air().Render(timeFormat: "HH:mm", dateFormat: "dd.MM.yy").From("First Reading", 2)[1]);
            // An empty date format gives month/day/four-digit-year under the invariant culture,
            // and an empty time format falls back to HH:mm:ss.
            Assert.Equal("08:00 03/02/2026", Air().Render(timeFormat: "HH:mm", dateFormat: "").From("First Reading", 2)[1]);
            Assert.Equal("08:00:00 02.03.26", Air().Render(timeFormat: "", dateFormat: "dd.MM.yy").From("First Reading", 2)[1]);

            // The two formats are joined into one pattern, so an unclosed quote makes
            // DateTime.ToString throw. The report shows that exception's message, split over
            // several strings, in place of the date.
            string message = Assert.Throws<FormatException>(() => Session.Start.ToString("HH:mm' yyyy")).Message;
            List<string> shown = Air().Render(timeFormat: "HH:mm'", dateFormat: "yyyy").Shown;
            Assert.Equal(message, string.Join(" ", shown.Skip(shown.IndexOf("First Reading") + 1).TakeWhile(text => text != "Alarm")));
        }

        [Fact]
        public void Readings_show_noDps_places_and_calculated_figures_one_more()
        {
            List<string> block = Air().Render(noDps: 3).From("Air", 31);
            // With three places, readings show 4.000 and 6.000, while the average (5.0000) and
            // deviation (√(2/3) = 0.8165) show four.
            Assert.Equal(new[] { "4.000°C", "6.000°C", "5.0000°C", "0.8165°C" }, new[] { block[8], block[15], block[22], block[28] });
        }
    }
}
