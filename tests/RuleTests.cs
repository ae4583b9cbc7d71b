using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace SummaryReport.Tests
{
    // The rules that the channel and session figures rest on.
    public class RuleTests
    {
        static Tuple<int, double> At(int seconds, double reading)
        {
            return Tuple.Create(seconds, reading);
        }

        // Channel "Air" with a high limit and its mirror "Floor" (every reading negated) with the
        // same low limit; gives each side's alarm occurrences, total time in alarm and longest alarm.
        static string[][] HighAndLow(Session session, double limit, params Tuple<int, double>[] readings)
        {
            session.Channel(1, "Air", "°C", false, readings).Limits(1, null, limit)
                .Channel(2, "Floor", "°C", false, readings.Select(r => At(r.Item1, -r.Item2)).ToArray()).Limits(2, -limit, null);
            Pdf pdf = session.Render();
            List<string> high = pdf.From("Air", 31), low = pdf.From("Floor", 31);
            return new[] { new[] { high[11], high[18], high[30] }, new[] { low[10], low[17], low[29] } };
        }

        [Theory]
        [InlineData(86400, 90061, "1d")]
        [InlineData(3600, 90061, "1d, 1h")]
        [InlineData(60, 86460, "1d, 0h, 1m")]
        [InlineData(10, 86401, "1d, 0h, 0m, 1s")]
        public void Elapsed_time_is_cut_to_the_sample_rate_s_resolution(int sampleRate, int seconds, string elapsed)
        {
            Session session = new Session { SampleRate = sampleRate }.Channel(1, "Air", "°C", false, At(0, 4), At(seconds, 5));
            Assert.Equal(elapsed, session.Render().From("Elapsed Time", 2)[1]);
        }

        [Fact]
        public void Alarm_runs_are_split_by_any_gap_other_than_the_sample_rate()
        {
            // Alarm readings at 0, 60 | 90, 150 | 300: a gap of 30 s and one of 150 s each close a run.
            Assert.Equal(new[] { new[] { "3", "5m", "2m" }, new[] { "3", "5m", "2m" } },
                HighAndLow(new Session(), 9, At(0, 9), At(60, 9), At(90, 9), At(150, 9), At(300, 9), At(360, 1)));
        }

        [Fact]
        public void Only_a_run_of_every_reading_counts_one_sample_less()
        {
            // Ten readings at 60 s, all at both limits: one run of 600 s, shown as 9m.
            Session all = new Session().Channel(1, "Air", "°C", 1, 1, 1, 1, 1, 1, 1, 1, 1, 1).Limits(1, 1, 1);
            List<string> block = all.Render().From("Air", 31);
            Assert.Equal(new[] { "1", "1", "9m", "9m", "9m", "9m" }, new[] { block[10], block[11], block[17], block[18], block[29], block[30] });

            // Five readings at 10 s, all but the first in alarm: one run of 40 s, kept whole on either side.
            Assert.Equal(new[] { new[] { "1", "40s", "40s" }, new[] { "1", "40s", "40s" } },
                HighAndLow(new Session { SampleRate = 10 }, 31, At(0, 30), At(10, 31), At(20, 32), At(30, 33), At(40, 34)));
        }

        [Fact]
        public void Only_the_first_settings_row_of_a_channel_counts()
        {
            Session session = new Session().Channel(1, "Air", "°C", 4, 5, 6).Limits(1, 3.5, 6.5).Limits(1, 4.5, 5.5);
            List<string> block = session.Render().From("Air", 12);
            Assert.Equal(new[] { "3.5°C", "6.5°C", "0", "0" }, new[] { block[2], block[4], block[10], block[11] });
        }

        [Fact]
        public void Dew_point_ties_take_the_earliest_minimum_and_the_latest_maximum()
        {
            Session session = new Session().Channel(1, "Air", "°C", 4, 5, 6, 7).Channel(3, "Dew Point", "°C", -1, 3, -1, 3);
            List<string> block = session.Render().From("Dew Point", 7);
            Assert.Equal(new[] { "  08:00:00 2026-03-02", "  08:03:00 2026-03-02" }, new[] { block[4], block[6] });
        }

        [Fact]
        public void Limits_filter_right_under_a_comma_decimal_culture()
        {
            Session session = new Session { Culture = new CultureInfo("de-DE") }
                .Channel(1, "Air", "°C", 1.4, 1.6, 8.4, 8.6).Limits(1, 1.5, 8.5);
            Pdf pdf = session.Render();
            Assert.Equal("Triggered", pdf.From("Alarm", 2)[1]);
            List<string> block = pdf.From("Air", 12);
            Assert.Equal(new[] { "1,5°C", "8,5°C", "1", "1" }, new[] { block[2], block[4], block[10], block[11] });
        }
    }
}
