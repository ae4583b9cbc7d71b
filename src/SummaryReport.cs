/*
 * Builds a summary report for a logger session as an A4 PDF written into a MemoryStream, from a
 * table of timestamped readings, per-channel alarm limits, an optional signature record and a
 * graph bitmap. createSummary lays out every block itself by drawing tables at absolute page
 * coordinates: a title band, a device information block (with a signature panel when Signatures is
 * given), one statistics box per channel that has readings, and finally the graph. It moves a
 * running top coordinate down the page and starts a new page when a box would not fit. The static
 * helpers below turn readings into averages, standard deviations, mean kinetic temperature,
 * elapsed-time text and date text. The static fields are shared state: createSummary resets
 * sampleRates and sets the decimal-place counts before anything reads them, and the temperature
 * conversions round with whatever count the latest call left behind.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;

using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;

using System.Globalization;

using Font = iTextSharp.text.Font;

namespace SummaryReport
{
    /// <summary>
    /// Holds no instance state, since every member is static. A report is produced by a single call
    /// to createSummary, and the static fields are shared by every caller in the process.
    /// </summary>
    public class SummaryReport
    { 
        /// <summary>
        /// Maps a sampling interval in seconds to the label printed as the logging rate, for
        /// example 60 to "1 Minute". setupConstants replaces it on each createSummary call. An
        /// interval that is not a key falls back to the plain "N seconds" text built in
        /// createSummary.
        /// </summary>
        public static Dictionary<int, string> sampleRates = new Dictionary<int, string>();
        /// <summary>
        /// Decimal places for readings and alarm limits, used in the "N" format strings and in the
        /// rounding inside ctof and ftoc. createSummary overwrites it from its noDps argument, so
        /// the helpers round to the count of the most recent call.
        /// </summary>
        public static int noDPs = 1;
        /// <summary>
        /// Decimal places for derived values (average, standard deviation, mean kinetic
        /// temperature), kept one above noDPs. With noDps of 1 these print with the "N2" format,
        /// for example 21.37.
        /// </summary>
        public static int noDPsCalc = 2;
        /// <summary>
        /// Returns the finished PDF in a MemoryStream. readings needs Channel, Reading,
        /// ReadingDateTime and ChannelUnit columns, and channel 1 must have at least one row,
        /// because the session's first and last times and its reading count come from channel 1.
        /// ChannelInfo keys are channel numbers, and the first entry of each inner dictionary gives
        /// the box title and whether mean kinetic temperature is shown. AlarmSettings rows carry
        /// Channel, LowAlarm and HighAlarm, with DBNull for a limit that is not set. GraphImage is
        /// disposed before returning.
        /// </summary>
        public static MemoryStream createSummary(string DeviceName, string DeviceSerial, int SampleRate, DataTable readings, 
            Dictionary<int, Dictionary<string, bool>> ChannelInfo, DataTable AlarmSettings, Bitmap GraphImage, double DeltaHConstant,
            int noDps = 1, Dictionary<int, int> DewPoints = null, string StartMode = "", string MemoryFull = "", DataTable Signatures = null,
            string logoType = "EL", string session = "", Bitmap LogoImage = null, string documentid = "", string approvalstring = "", string dateformat = "", string timeformat="")
        {
            Console.WriteLine("Creating Summary Report...");
            // Must run before sampleRates is read further down. It rebuilds the dictionary from
            // scratch, so a second call in the same process does not add the same keys twice.
            setupConstants();
            // The statics are set here, before any formatting or conversion, because ctof and ftoc
            // take no decimal-place argument and read noDPs directly.
            noDPs = noDps;
            // Example: noDps 2 gives noDPsCalc 3, so a minimum prints with "N2" and the average
            // beside it with "N3".
            noDPsCalc = noDps + 1;
            // The running assembly holds the alarm icons and stock logos as embedded resources,
            // which are fetched by name below.
            Assembly assem = Assembly.GetExecutingAssembly();
            
            // Grey is used for headings, secondary labels, cell borders and the filled header bar
            // of each channel box. Red and green colour the alarm states. White is used for
            // heading text on the grey bar and for borders that should not show against the page.
            iTextSharp.text.BaseColor pdfUnitColour = new iTextSharp.text.BaseColor(102, 102, 102);
            iTextSharp.text.BaseColor alarm = new iTextSharp.text.BaseColor(210, 35, 42);
            iTextSharp.text.BaseColor go = new iTextSharp.text.BaseColor(64, 174, 73);
            iTextSharp.text.BaseColor black = new iTextSharp.text.BaseColor(0, 0, 0);
            iTextSharp.text.BaseColor white = new iTextSharp.text.BaseColor(255, 255, 255);


            // On Windows the system folder's parent is the Windows folder, so this registers its
            // Fonts subfolder. That is what lets "Arial" resolve for the delta glyph. Elsewhere
            // the system folder is "", and the usual font folders of the machine are registered.
            string systemFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
            if (systemFolder != "")
            {
                System.IO.DirectoryInfo windowsFolder = System.IO.Directory.GetParent(systemFolder);
                string fontsFolder = System.IO.Path.Combine(windowsFolder.FullName, "Fonts");
                FontFactory.RegisterDirectory(fontsFolder);
            }
            else
            {
                FontFactory.RegisterDirectories();
            }

            // The font is requested with Identity-H encoding and embedding turned on, which
            // addresses glyphs by Unicode value. It is used for a single chunk, the Greek capital
            // delta in the mean kinetic temperature line. All other text uses the Helvetica fonts
            // below.
            Font deltaFont = iTextSharp.text.FontFactory.GetFont("Arial", "Identity-H", true, 10, iTextSharp.text.Font.NORMAL, black);

            // The device-level alarm status uses the italic Header variants, and each channel's
            // limit values use the bold Reading variants. Later code tests which status was
            // reached by comparing the Font it holds against redHeader or redReading, so these
            // instances also serve as state markers.
            Font header = iTextSharp.text.FontFactory.GetFont("Helvetica", 30, iTextSharp.text.Font.BOLD, pdfUnitColour);
            Font subHeaderLabel = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.NORMAL, black);
            Font subHeader = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, pdfUnitColour);
            Font subHeaderColour = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, white);
            Font label = iTextSharp.text.FontFactory.GetFont("Helvetica", 10, iTextSharp.text.Font.NORMAL, black);
            Font title = iTextSharp.text.FontFactory.GetFont("Helvetica", 10, iTextSharp.text.Font.BOLD, black);
            Font grey = iTextSharp.text.FontFactory.GetFont("Helvetica", 10, iTextSharp.text.Font.NORMAL, pdfUnitColour);
            Font small = iTextSharp.text.FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.NORMAL, black);
            Font greenHeader = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.ITALIC, go);
            Font redHeader = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.ITALIC, alarm);
            Font blackHeader = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.ITALIC, black);
            Font greenReading = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, go);
            Font redReading = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, alarm);
            Font blackReading = iTextSharp.text.FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, black);

            // Three 15-point icons: limit not set, limit reached, and limit set but not reached.
            // Each channel box picks one for its low side and one for its high side. The resource
            // names must match the embedded resource names exactly, since
            // GetManifestResourceStream returns null for a name it does not find.
            iTextSharp.text.Image notSetAlarm = iTextSharp.text.Image.GetInstance(assem.GetManifestResourceStream("SummaryReport.Resources.alarmnotset.png"));
            notSetAlarm.ScaleToFit(15, 15);

            iTextSharp.text.Image alarmTriggered = iTextSharp.text.Image.GetInstance(assem.GetManifestResourceStream("SummaryReport.Resources.alarmtriggered.png"));
            alarmTriggered.ScaleToFit(15, 15);

            iTextSharp.text.Image alarmSet = iTextSharp.text.Image.GetInstance(assem.GetManifestResourceStream("SummaryReport.Resources.alarmset.png"));
            alarmSet.ScaleToFit(15, 15);

            // A4 is 595 by 842 points with the origin at the bottom left. The y values used below
            // (830 for the title, 760 for the device block) therefore count down from near the top
            // edge.
            iTextSharp.text.Document pdfSummary = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);

            System.IO.MemoryStream summary = new System.IO.MemoryStream();
            // The writer is bound to the in-memory stream before the document is opened, so every
            // page is written straight into summary.
            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(pdfSummary, summary);

            pdfSummary.Open();

            // All content is drawn through this direct content layer with WriteSelectedRows at
            // explicit coordinates, rather than added to the document flow. Nothing moves
            // automatically, and deviceTop below is the only record of how much of the page is
            // used.
            iTextSharp.text.pdf.PdfContentByte cb = writer.DirectContent;

            // Column widths 50, 300 and 220 add up to the 570-point total width. Drawn at x = 10,
            // the band spans 10 to 580 across the page. Row 0 holds the logo, the "Summary Report"
            // heading and the nested information table, and an approval line may add row 1.
            PdfPTable titleTable = new PdfPTable(3);       
            titleTable.TotalWidth = 570f;
            titleTable.HorizontalAlignment = Element.ALIGN_CENTER;
            float[] titleWidth = new float[] { 50f, 300f, 220f };
            titleTable.SetWidths(titleWidth);
            
            // The stock logo resource is chosen by logoType; for example, "EL" reads
            // SummaryReport.Resources.EL_grey.bmp. It is loaded even when LogoImage is supplied,
            // so the resource has to exist for every logoType that callers pass.
            Stream file = assem.GetManifestResourceStream("SummaryReport.Resources." + logoType + "_grey.bmp");
            iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance(file);
            if (LogoImage != null)
            {
                // A caller-supplied logo replaces the stock one. It is handed over as PNG bytes, so
                // transparent pixels show the white page beneath.
                MemoryStream logoPng = new MemoryStream();
                LogoImage.Save(logoPng, ImageFormat.Png);
                logo = iTextSharp.text.Image.GetInstance(logoPng.ToArray());
            }
            // ScaleToFit keeps the aspect ratio inside a 50 by 50 point box, matching the 50-point
            // first column.
            logo.ScaleToFit(50f, 50f);

            // logoCell is one variable reused for every cell in this method. Each use assigns a
            // new PdfPCell before setting borders and alignment, so settings do not carry over
            // from the previous cell.
            iTextSharp.text.pdf.PdfPCell logoCell = new iTextSharp.text.pdf.PdfPCell(logo);
            logoCell.Border = 0;
            logoCell.VerticalAlignment = Element.ALIGN_TOP;
            titleTable.AddCell(logoCell);

            logoCell = new PdfPCell(new Phrase("Summary Report", header));
            logoCell.Border = 0;
            logoCell.VerticalAlignment = Element.ALIGN_TOP;
            titleTable.AddCell(logoCell);

            // Nested two-column table of label and value pairs, 100 plus 120 points wide to fill
            // the third title column. A row is added only for each non-empty item, so it can hold
            // anywhere from no rows to four.
            PdfPTable titleInfo = new PdfPTable(2);
            titleInfo.TotalWidth = 220f;
            float[] titleInfoWidth = new float[] { 100, 120 };
            titleInfo.SetWidths(titleInfoWidth);

            //Start with serial
            if (DeviceSerial != "")
            {
                // The label depends on logoType alone: for "WiFi" the same DeviceSerial value is
                // labelled "Mac Address", otherwise "Serial Number".
                if (logoType == "WiFi")
                {
                    logoCell = new PdfPCell(new Phrase("Mac Address", subHeader));
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("Serial Number", subHeader));
                }
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                titleInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(DeviceSerial, label));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                titleInfo.AddCell(logoCell);
            }
            //Put name in if its different to the serial, or there is no serial and there is a name
            if ((!DeviceName.ToLower().Contains(DeviceSerial.ToLower()) && DeviceSerial != "") || (DeviceSerial == "" && DeviceName != ""))
            {
                // Reached when the name does not already contain the serial (compared
                // case-insensitively), or when there is no serial but there is a name. Example:
                // name "Freezer 1234" with serial "1234" adds no name row, since the serial
                // already appears in it, while name "Freezer" with serial "1234" adds one. The
                // name is trimmed before printing.
                if (logoType == "WiFi")
                {
                    logoCell = new PdfPCell(new Phrase("Device Name", subHeader));
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("Logger Name", subHeader));
                }
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                titleInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(DeviceName.Trim(), label));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                titleInfo.AddCell(logoCell);
            }
            // Session and document ID rows follow the same pattern and appear only when their
            // strings are non-empty.
            if (session != "")
            {
                logoCell = new PdfPCell(new Phrase("Session", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                titleInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(session, label));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                titleInfo.AddCell(logoCell);
            }
            if (documentid != "")
            {
                logoCell = new PdfPCell(new Phrase("Document ID", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                titleInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(documentid, label));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                titleInfo.AddCell(logoCell);
            }
            // Wrapping titleInfo in a cell fills the third column and completes row 0 of
            // titleTable.
            logoCell = new iTextSharp.text.pdf.PdfPCell(titleInfo);
            logoCell.Border = 0;
            titleTable.AddCell(logoCell);

            // A non-empty approval string becomes row 1: one small centred cell spanning all three
            // columns. WriteSelectedRows takes a start row and an end row that is not included, so
            // (0, 2) draws rows 0 and 1 with the table's top left corner at (10, 830). The rule
            // under the band moves down to y 765 to make room for the extra line.
            if (approvalstring != "")
            {
                logoCell = new PdfPCell(new Phrase(approvalstring, small));
                logoCell.Border = 0;
                logoCell.Colspan = 3;
                logoCell.HorizontalAlignment = Element.ALIGN_CENTER;
                titleTable.AddCell(logoCell);
                titleTable.WriteSelectedRows(0, 2, 10, 830, cb);
                cb.MoveTo(10, 765);
                cb.LineTo(580, 765);
            }
            else
            {
                // Without the approval line only row 0 is drawn, and the rule sits at y 770.
                titleTable.WriteSelectedRows(0, 1, 10, 830, cb);
                cb.MoveTo(10, 770);
                cb.LineTo(580, 770);
            }
            
            // Stroke paints the line path begun by whichever MoveTo and LineTo pair ran above;
            // without it the rule would not appear.
            cb.Stroke();

            // Device-level alarm status. With no alarm rows it stays "Not Set" in black. Otherwise
            // the loop marks "Triggered" in red as soon as any configured channel has a reading at
            // or above its high limit, or at or below its low limit. When none does, the status is
            // "Not Triggered" in green, which includes alarm rows whose limits are all DBNull.
            Font deviceStatus = blackHeader;
            string deviceStatusString = "Not Set";
            if (AlarmSettings.Rows.Count > 0)
            {
                foreach (DataRow dr in AlarmSettings.Rows)
                {
                    // The starting values of plus or minus one million mean a limit left as
                    // DBNull can never match a real reading, so only the limits actually set can
                    // mark the device as triggered.
                    double highLimit = 1000000, lowLimit = -1000000;

                    if (dr["LowAlarm"] != System.DBNull.Value)
                    {
                        lowLimit = Convert.ToDouble(dr["LowAlarm"], CultureInfo.InvariantCulture);
                    }
                    if (dr["HighAlarm"] != System.DBNull.Value)
                    {
                        highLimit = Convert.ToDouble(dr["HighAlarm"], CultureInfo.InvariantCulture);
                    }

                    DataView alarmView = new DataView(readings);
                    // The filter is built as text. Double.ToString follows the current culture, so
                    // commas are replaced to give the period that DataView filter expressions
                    // need; for example, 25.5 prints as "25,5" under a comma-decimal culture and
                    // becomes "25.5". The channel value is inserted as it stands.
                    alarmView.RowFilter = "Channel = " + dr["Channel"] + " and (Reading >= " + highLimit.ToString().Replace(",", ".") + " or Reading <= " + lowLimit.ToString().Replace(",",".") +")";

                    // The first channel found in alarm decides the status, so the loop stops
                    // there.
                    if (alarmView.Count > 0)
                    {
                        deviceStatus = redHeader;
                        deviceStatusString = "Triggered";
                        break;
                    }
                }
                // Only the triggered branch assigns redHeader, so any other outcome of the loop
                // becomes "Not Triggered".
                if (deviceStatus != redHeader)
                {
                    deviceStatus = greenHeader;
                    deviceStatusString = "Not Triggered";
                }
            }

            // Channel 1's rows, oldest first, define the session: the first and last timestamps
            // give First Reading, Last Reading and the elapsed time, and their count is the Total
            // Readings figure. That count is also compared with every other channel's alarm counts
            // later, so all channels are measured against channel 1.
            DataView batteryView = new DataView(readings);
            batteryView.RowFilter = "Channel = 1";
            batteryView.Sort = "ReadingDateTime asc";

            // Index 0 needs at least one channel 1 row. With a single reading, start and end are
            // equal, the duration is zero, and getElapsed prints "N/A" as the elapsed time.
            DateTime start = Convert.ToDateTime(batteryView[0]["ReadingDateTime"]);
            DateTime end = Convert.ToDateTime(batteryView[batteryView.Count-1]["ReadingDateTime"]);

            TimeSpan deviceDuration = end - start;

            int numberOfReadings = batteryView.Count;

            // A sample rate missing from sampleRates throws KeyNotFoundException on the indexer,
            // and the catch turns it into plain text. For example, 45 becomes "45 seconds", while
            // 60 becomes "1 Minute".
            string sampleRateText = "";
            try
            {
                sampleRateText = sampleRates[SampleRate];
            }
            catch
            {
                sampleRateText = SampleRate + " seconds";
            }

            // Example: a session lasting 1 day, 2 hours and 30 minutes is 95400 seconds, and with
            // a 60-second sample rate getElapsed gives "1d, 2h, 30m". Convert.ToInt32 rounds the
            // fractional seconds to the nearest whole second.
            string elapsedTime = getElapsed(Convert.ToInt32(deviceDuration.TotalSeconds), SampleRate);

            // Running top edge, in points from the page bottom, for the next block drawn. Channel
            // boxes are placed from here downward. 690 suits the four-row device block; the
            // signature layout lowers it to 620 because that block is taller.
            float deviceTop = 690;

            // Without signatures, the device facts go in a four-column grid of label and value
            // pairs, filled row by row: First Reading and Alarm, Last Reading and Logging Rate,
            // Elapsed Time and Start Mode, Total Readings and When Memory Full.
            if (Signatures == null)
            {
                PdfPTable deviceInfo = new PdfPTable(4);

                deviceInfo.TotalWidth = 570f;
                deviceInfo.HorizontalAlignment = Element.ALIGN_CENTER;
                // Widths 120, 200, 130 and 120 add up to the 570-point total width.
                float[] deviceInfoWidth = new float[] { 120f, 200f, 130f, 120f };
                deviceInfo.SetWidths(deviceInfoWidth);

                logoCell = new PdfPCell(new Phrase("First Reading", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(getDate(start, dateformat, timeformat), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                logoCell = new PdfPCell(new Phrase("Alarm", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(deviceStatusString, deviceStatus));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                logoCell = new PdfPCell(new Phrase("Last Reading", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(getDate(end, dateformat, timeformat), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                logoCell = new PdfPCell(new Phrase("Logging Rate", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(sampleRateText, label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                logoCell = new PdfPCell(new Phrase("Elapsed Time", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(elapsedTime, label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                // When StartMode is empty or null, a blank pair is added instead, so each row
                // still gets four cells. Without it, Total Readings would slide into the third and
                // fourth columns and every later pair would shift too.
                if (StartMode != "" && StartMode != null)
                {
                    logoCell = new PdfPCell(new Phrase("Start Mode", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase(StartMode, label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase("", deviceStatus));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }

                logoCell = new PdfPCell(new Phrase("Total Readings", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(numberOfReadings.ToString(), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                // The same placeholder rule applies to MemoryFull, keeping the fourth row
                // complete.
                if (MemoryFull != "" && MemoryFull != null)
                {
                    logoCell = new PdfPCell(new Phrase("When Memory Full", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase(MemoryFull, label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase("", deviceStatus));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }

                // Rows 0 to 3 are drawn with the top left corner at (10, 760), just under the
                // rule.
                deviceInfo.WriteSelectedRows(0, 4, 10, 760, cb);
            }
            else
            {
                // With signatures, the same facts go into a narrow two-column table that fills the
                // left 300 points of signaturePanel, leaving 270 points on the right for the
                // signature box. Here the pairs stack one per row, so the blank pairs for a
                // missing StartMode or MemoryFull add empty rows rather than keep a grid aligned.
                PdfPTable deviceInfo = new PdfPTable(2);
                deviceInfo.TotalWidth = 300f;
                deviceInfo.HorizontalAlignment = Element.ALIGN_CENTER;
                float[] deviceInfoWidth = new float[] { 120, 180 };
                deviceInfo.SetWidths(deviceInfoWidth);

                logoCell = new PdfPCell(new Phrase("First Reading", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(getDate(start, dateformat, timeformat), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Last Reading", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(getDate(end, dateformat, timeformat), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Elapsed Time", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(elapsedTime, label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Total Readings", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(numberOfReadings.ToString(), label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Alarm", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(deviceStatusString, deviceStatus));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Logging Rate", subHeader));
                logoCell.Border = 0;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                deviceInfo.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase(sampleRateText, label));
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                deviceInfo.AddCell(logoCell);

                if (StartMode != "" && StartMode != null)
                {
                    logoCell = new PdfPCell(new Phrase("Start Mode", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase(StartMode, label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase("", label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }

                if (MemoryFull != "" && MemoryFull != null)
                {
                    logoCell = new PdfPCell(new Phrase("When Memory Full", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase(MemoryFull, label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("", subHeader));
                    logoCell.Border = 0;
                    logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    deviceInfo.AddCell(logoCell);
                    logoCell = new PdfPCell(new Phrase("", label));
                    logoCell.Border = 0;
                    logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    logoCell.PaddingLeft = 10f;
                    deviceInfo.AddCell(logoCell);
                }

                
                PdfPTable signaturePanel = new PdfPTable(2);

                signaturePanel.TotalWidth = 570f;
                signaturePanel.HorizontalAlignment = Element.ALIGN_CENTER;
                float[] signaturePanelWidth = new float[] { 300f, 270f };
                signaturePanel.SetWidths(signaturePanelWidth);

                logoCell = new PdfPCell(deviceInfo);
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_TOP;
                logoCell.PaddingLeft = 10f;
                signaturePanel.AddCell(logoCell);

                // Signature box of nine label and value rows in three groups: Initialised By,
                // Stopped By and Approved By, each followed by Company and Date/Time. Label cells
                // drop their right border and value cells their left. The inner rows drop their
                // top and bottom borders, and each Date/Time row keeps its bottom border, so each
                // group reads as one framed block.
                PdfPTable signatureBox = new PdfPTable(2);
                signatureBox.TotalWidth = 270f;
                signatureBox.HorizontalAlignment = Element.ALIGN_CENTER;
                float[] signatureBoxWidth = new float[] { 90, 180};
                signatureBox.SetWidths(signatureBoxWidth);

                // Only the first row of Signatures is read. When the table is empty every value
                // prints "N/A", and so does any single column that holds DBNull.
                DataRow SignatureRow = null;
                if (Signatures.Rows.Count > 0)
                {
                    SignatureRow = Signatures.Rows[0];
                }

                logoCell = new PdfPCell(new Phrase("Initialised By", grey));
                logoCell.BorderColorTop = pdfUnitColour;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["InitialisedBy"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["InitialisedBy"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderColorTop = pdfUnitColour;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell); 
                logoCell = new PdfPCell(new Phrase("Company", grey));
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["InitialisedByCompany"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["InitialisedByCompany"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Date/Time", grey));
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["InitialisedByDate"] != System.DBNull.Value)
                    {
                        // A fixed pattern is used here rather than getDate: 12-hour time with
                        // seconds and an AM or PM marker, then day, month and four-digit year. The
                        // "/" in a custom format is replaced by the current culture's date
                        // separator, and "tt" by the culture's marker.
                        logoCell = new PdfPCell(new Phrase(string.Format("{0:h:mm:ss tt dd/MM/yyyy}", SignatureRow["InitialisedByDate"]), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell); 
                logoCell = new PdfPCell(new Phrase("Stopped By", grey));
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["StoppedBy"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["StoppedBy"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Company", grey));
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["StoppedByCompany"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["StoppedByCompany"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell); 
                logoCell = new PdfPCell(new Phrase("Date/Time", grey));
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["StoppedByDate"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(string.Format("{0:h:mm:ss tt dd/MM/yyyy}", SignatureRow["StoppedByDate"]), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell); 
                logoCell = new PdfPCell(new Phrase("Approved By", grey));
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["ApprovedBy"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["ApprovedBy"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Company", grey));
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["ApprovedByCompany"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(SignatureRow["ApprovedByCompany"].ToString(), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.BorderWidthBottom = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell);
                logoCell = new PdfPCell(new Phrase("Date/Time", grey));
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorLeft = pdfUnitColour;
                logoCell.BorderWidthRight = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                logoCell.PaddingRight = 10f;
                signatureBox.AddCell(logoCell);
                if (SignatureRow != null)
                {
                    if (SignatureRow["ApprovedByDate"] != System.DBNull.Value)
                    {
                        logoCell = new PdfPCell(new Phrase(string.Format("{0:h:mm:ss tt dd/MM/yyyy}", SignatureRow["ApprovedByDate"]), label));
                    }
                    else
                    {
                        logoCell = new PdfPCell(new Phrase("N/A", label));
                    }
                }
                else
                {
                    logoCell = new PdfPCell(new Phrase("N/A", label));
                }
                logoCell.BorderColorBottom = pdfUnitColour;
                logoCell.BorderWidthTop = 0;
                logoCell.BorderColorRight = pdfUnitColour;
                logoCell.BorderWidthLeft = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                logoCell.PaddingLeft = 10f;
                signatureBox.AddCell(logoCell);

                // The signature box fills the right-hand cell, completing the single row of
                // signaturePanel.
                logoCell = new PdfPCell(signatureBox);
                logoCell.Border = 0;
                logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                logoCell.PaddingLeft = 10f;
                signaturePanel.AddCell(logoCell);

                // The panel is drawn at the same (10, 760) position as the grid layout.
                signaturePanel.WriteSelectedRows(0, 1, 10, 760, cb);

                // The combined block is taller than the four-row grid, so the first channel box
                // starts lower.
                deviceTop = 620;
            }
            
            //Loop for the channels
            foreach (KeyValuePair<int, Dictionary<string, bool>> kvp in ChannelInfo)
            {
                // Readings for this channel are sorted by value and then by time, so row 0 is the
                // lowest reading, taking the earliest one when several share that value. The
                // Minimum cell of the standard box reads it directly.
                DataView readingsView = new DataView(readings);
                readingsView.RowFilter = "Channel = " + kvp.Key;
                readingsView.Sort = "Reading asc, ReadingDateTime asc";
                Dictionary<string, bool> channelInfo = kvp.Value;
                string channelTitle = "";
                bool showMeanKinetic = false;

                // Only the first entry of the channel's dictionary is read: its key is the box
                // title and its value turns on mean kinetic temperature. An empty dictionary
                // leaves an empty title and no mean kinetic temperature.
                foreach (KeyValuePair<string, bool> kvp2 in channelInfo)
                {
                    channelTitle = kvp2.Key;
                    showMeanKinetic = kvp2.Value;
                    break;
                }

                // Spaces are removed and case is ignored, so titles such as "Dew Point" and
                // "dewpoint" both take the dew point layout, which reserves 80 points. Any other
                // title gets the standard box with alarm statistics, which reserves 135.
                if (channelTitle.ToLower().Replace(" ", "").Contains("dewpoint"))
                {
                    Console.WriteLine("In dew point loop... Readings: " + readingsView.Count);
                    // A channel with no readings draws nothing and leaves deviceTop where it was.
                    if (readingsView.Count > 0)
                    {
                        // A new page starts when the 80-point box would reach the page bottom. For
                        // example, with deviceTop at 60, 60 - 80 is below zero, so the box moves
                        // to the next page at 830.
                        if ((deviceTop - 80) <= 0)
                        {
                            pdfSummary.NewPage();
                            deviceTop = 830;
                        }
                        // Readings are keyed by timestamp, so a channel must not hold two readings
                        // with the same time; Dictionary.Add throws on a repeated key.
                        Dictionary<DateTime, double> dewpoints = new Dictionary<DateTime, double>();
                        List<double> valuesForStats = new List<double>();

                        for (int x = 0; x < readingsView.Count; x++)
                        {
                            valuesForStats.Add(Convert.ToDouble(readingsView[x]["Reading"], CultureInfo.InvariantCulture));
                            dewpoints.Add(Convert.ToDateTime(readingsView[x]["ReadingDateTime"]),  Convert.ToDouble(readingsView[x]["Reading"], CultureInfo.InvariantCulture));
                        }
                        Console.WriteLine("Dew Point Readings: " + dewpoints.Count);
                        // Finds the minimum and maximum with their times. min starts very high and
                        // max very low, so the first entry replaces both. On equal values the
                        // minimum keeps the earliest time and the maximum keeps the latest, so the
                        // result does not depend on the order in which the dictionary is
                        // enumerated. Example: 5.0 at 09:00 and again at 10:00 as the lowest
                        // values gives a minimum time of 09:00.
                        double min = 9999999, max = -9999999;
                        DateTime minTime = new DateTime(2090, 1, 1), maxTime = new DateTime(1970,1,1);
                        foreach (KeyValuePair<DateTime, double> entry in dewpoints)
                        {
                            if (entry.Value <= min)
                            {
                                TimeSpan ts = minTime - entry.Key;
                                if (ts.TotalSeconds > 0 && entry.Value == min || entry.Value < min)
                                {
                                    min = entry.Value;
                                    minTime = entry.Key;
                                }
                            }
                            if (entry.Value >= max)
                            {
                                TimeSpan ts = maxTime - entry.Key;
                                if (ts.TotalSeconds < 0 && entry.Value == max || entry.Value > max)
                                {
                                    max = entry.Value;
                                    maxTime = entry.Key;
                                }
                            }
                        }

                        Console.WriteLine("Dew Point Worked Out Min and Max, get Mean and STDev");

                        // Mean and StandardDeviation work on the same list. The deviation divides
                        // by the number of values, not one less.
                        double mean = Mean(valuesForStats);
                        double stDev = StandardDeviation(valuesForStats);

                            Console.WriteLine("Dew Point Write to PDF");

                            // Two columns of 250 and 320 points. The rows are: the grey title bar
                            // spanning both columns; Minimum and Maximum labels; their values with
                            // times; Average Reading and Standard Deviation labels; and their
                            // values. That makes five rows in all, which is what
                            // WriteSelectedRows(0, 5) draws.
                            PdfPTable channelInfoTable = new PdfPTable(2);       
                            channelInfoTable.TotalWidth = 570f;
                            channelInfoTable.LockedWidth = true;
                            channelInfoTable.HorizontalAlignment = Element.ALIGN_CENTER;
                            float[] channelInfoWidth = new float[] { 250f, 320f };
                            channelInfoTable.DefaultCell.PaddingLeft = 10;
                            channelInfoTable.SetWidths(channelInfoWidth);
                            logoCell = new PdfPCell(new Phrase("Dew Point", subHeaderColour));
                            logoCell.PaddingLeft = 5;
                            logoCell.BorderColor = pdfUnitColour; 
                            logoCell.BackgroundColor = pdfUnitColour;
                            logoCell.Colspan = 2;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase("Minimum", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = white;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase("Maximum", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = white;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            Phrase minPhrase = new Phrase();
                            if (double.IsNaN(min))
                            {
                                minPhrase.Add(new Chunk("", title)); 
                            }
                            else
                            {
                                Console.WriteLine("Writing min (" + min.ToString("N" + noDps));
                                // The "N" format uses the current culture and adds group
                                // separators, so 1234.5 with noDps 1 prints as "1,234.5" in an
                                // English culture. The unit text from the first row is appended
                                // with no space, and the time follows after two spaces in the
                                // plain label font.
                                minPhrase.Add(new Chunk(min.ToString("N" + noDps) +readingsView[0]["ChannelUnit"].ToString(), title)); 
                                minPhrase.Add(new Chunk("  " + getDate(minTime, dateformat, timeformat), label));
                            }
                            logoCell = new PdfPCell(minPhrase);
                            logoCell.PaddingLeft = 5;
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = white;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            Phrase maxPhrase = new Phrase();
                            if (double.IsNaN(max))
                            {
                                maxPhrase.Add(new Chunk("", title));  
                            }
                            else
                            {
                                Console.WriteLine("Writing max (" + max.ToString("N" + noDps));
                                maxPhrase.Add(new Chunk(max.ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString(), title));
                                maxPhrase.Add(new Chunk("  " + getDate(maxTime, dateformat, timeformat), label));
                            }
                            logoCell = new PdfPCell(maxPhrase);
                            logoCell.PaddingLeft = 5;
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = white;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase("Average Reading", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = white;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase("Standard Deviation", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = white;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            // Average and standard deviation use noDPsCalc, one decimal place more
                            // than the minimum and maximum.
                            logoCell = new PdfPCell(new Phrase(mean.ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                            logoCell.PaddingLeft = 5;
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = white;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderColorBottom = pdfUnitColour;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase(stDev.ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                            logoCell.PaddingLeft = 5;
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = white;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderColorBottom = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);


                            // Drawn with its top at deviceTop; the next box starts 80 points
                            // lower.
                            channelInfoTable.WriteSelectedRows(0, 5, 10, deviceTop, cb);
                            deviceTop = deviceTop - 80;
                    }
                }
                else
                {
                    if (readingsView.Count > 0)
                    {
                        if ((deviceTop - 135) <= 0)
                        {
                            pdfSummary.NewPage();
                            deviceTop = 830;
                        }
                        // Standard box: a 300-point column for the channel's own statistics and
                        // two 135-point columns for the low and high alarm sides. Cells fill row
                        // by row in threes, giving nine rows. The first is the header bar with the
                        // low and high limit summaries. Then come four pairs of label and value
                        // rows for minimum, maximum, average and standard deviation, each set
                        // beside the matching alarm occurrences, total time in alarm, first
                        // trigger time and longest alarm.
                        PdfPTable channelInfoTable = new PdfPTable(3);       
                        channelInfoTable.TotalWidth = 570f;
                        channelInfoTable.LockedWidth = true;
                        channelInfoTable.HorizontalAlignment = Element.ALIGN_CENTER;
                        float[] channelInfoWidth = new float[] { 300f, 135f, 135f };
                        channelInfoTable.DefaultCell.PaddingLeft = 10;
                        channelInfoTable.SetWidths(channelInfoWidth);
                        // The channel title is printed in white on the grey bar. Unlike the dew
                        // point bar, it fills only the first column, since the alarm summaries
                        // take the other two.
                        logoCell = new PdfPCell(new Phrase(channelTitle, subHeaderColour));
                        logoCell.PaddingLeft = 5;
                        logoCell.BorderColor = pdfUnitColour; 
                        logoCell.BackgroundColor = pdfUnitColour;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        //Table within a table for setting and triggered alarms
                        PdfPTable alarmTable1 = new PdfPTable(2);
                        // Locked 135-point nested table holding the "Low Alarm" label and the low
                        // limit text, placed in the header row's second column.
                        alarmTable1.TotalWidth = 135f;
                        alarmTable1.LockedWidth = true;
                        alarmTable1.HorizontalAlignment = Element.ALIGN_CENTER;
                        float[] lowAlarmWidth = new float[] { 70, 65 };
                        alarmTable1.SetWidths(lowAlarmWidth);
                        logoCell = new PdfPCell(new Phrase("Low Alarm", subHeader));
                        logoCell.PaddingLeft = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmTable1.AddCell(logoCell);

                        // deviceStatus and deviceStatusString are reused as scratch values for the
                        // low side. The -1 values mean no alarm settings exist at all, so counts
                        // print "N/A" and getElapsed returns "N/A" for them. Once alarm rows
                        // exist, they become real counts or 0.
                        deviceStatus = blackHeader;
                        deviceStatusString = "Not Set";
                        int numberOfAlarms = -1, timeInAlarms = -1;
                        DateTime? firstTriggered = null;
                        int longestAlarm = -1;
                        iTextSharp.text.Image img = notSetAlarm;

                        List<int> alarmDurations = new List<int>();

                        // Low side. When alarm rows exist but none is for this channel, lowLimit
                        // stays at -1000000 and the status becomes "Not Set" in bold black. The
                        // count and time are then set to 0, which prints "0" occurrences and "N/A"
                        // time in alarm, since getElapsed treats 0 as no duration.
                        if (AlarmSettings.Rows.Count > 0)
                        {
                            // Declared outside the loop so the check after the loop can tell
                            // whether a low limit was read.
                            double lowLimit = -1000000;
                            foreach (DataRow dr in AlarmSettings.Rows)
                            {
                                // Only the first settings row for this channel is used; the break
                                // at the end of this block ends the search.
                                if (Convert.ToInt32(dr["Channel"]) == kvp.Key)
                                {
                                    if (dr["LowAlarm"] != System.DBNull.Value)
                                    {
                                        lowLimit = Convert.ToDouble(dr["LowAlarm"], CultureInfo.InvariantCulture);
                                    }

                                    
                                    DataView alarmView = new DataView(readings);
                                    // If LowAlarm is DBNull, lowLimit stays at -1000000, so the
                                    // filter matches nothing and the low side falls through to "Not
                                    // Set" below.
                                    alarmView.RowFilter = "Channel = " + dr["Channel"] + " and Reading <= " + lowLimit.ToString().Replace(",", ".");
                                    alarmView.Sort = "ReadingDateTime ASC";
                                    

                                    if (alarmView.Count > 0)
                                    {
                                        firstTriggered = Convert.ToDateTime(alarmView[0]["ReadingDateTime"]);
                                        // Time in alarm is one sample interval per reading at or
                                        // below the limit. When the count equals channel 1's
                                        // reading count, one interval is taken off, since N
                                        // readings span N - 1 intervals. Example: 10 readings at
                                        // 60 s, all in alarm, give 600 - 60 = 540 s, printed as
                                        // "9m"; 4 of them give 240 s, printed as "4m".
                                        timeInAlarms = alarmView.Count * SampleRate;
                                        if (alarmView.Count == numberOfReadings)
                                        {
                                            timeInAlarms -= SampleRate; //accounting for first time frame
                                        }
                                        deviceStatus = redReading;
                                        deviceStatusString = lowLimit.ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString();
                                        img = alarmTriggered;

                                        // Splits the in-alarm readings into runs. A reading
                                        // exactly one sample interval after the previous one
                                        // extends the current run by one interval; any other gap
                                        // closes the run and starts a new one. Example at 60 s,
                                        // with alarm readings at 0, 60, 120, 300 and 360 s: runs
                                        // of 180 and 120 s, so two occurrences and a longest alarm
                                        // of 180 s, printed as "3m".
                                        int thisCount = SampleRate;
                                        DateTime prev = Convert.ToDateTime(alarmView[0]["ReadingDateTime"]);
                                        for (int x = 1; x < alarmView.Count; x++)
                                        {
                                            double tsOfReadings = (Convert.ToDateTime(alarmView[x]["ReadingDateTime"]) - prev).TotalSeconds;
                                            // The comparison is exact, so a reading even one
                                            // second off the interval starts a new run.
                                            if (tsOfReadings != SampleRate)
                                            {
                                                alarmDurations.Add(thisCount);
                                                thisCount = SampleRate;
                                            }
                                            else
                                            {
                                                thisCount += SampleRate;
                                            }
                                            prev = Convert.ToDateTime(alarmView[x]["ReadingDateTime"]);
                                        }
                                        // Adds the run still open when the loop ends; with a
                                        // positive sample rate, thisCount is at least one interval
                                        // here.
                                        if (thisCount > 0)
                                        {
                                            alarmDurations.Add(thisCount);
                                        }
                                    }

                                    //Identify amount of alarms

                                    numberOfAlarms = alarmDurations.Count;
                                    // longestAlarm starts at -1, so with no runs it stays -1 and
                                    // the Longest Alarm cell prints "N/A".
                                    foreach (int i in alarmDurations)
                                    {
                                        if (i > longestAlarm)
                                        {
                                            longestAlarm = i;
                                        }
                                    }
                                    // A single run covering the whole session is shortened by one
                                    // sample, to match the time-in-alarm adjustment above.
                                    // Example: 10 readings at 60 s, all in alarm, give one run of
                                    // 600, which is more than (10 - 1) * 60 = 540, so the longest
                                    // alarm becomes 540; a run of 9 readings is 540 and stays.
                                    if (alarmDurations.Count == 1)
                                    {
                                        if (alarmDurations[0] > (numberOfReadings - 1) * SampleRate)
                                        {
                                            longestAlarm = longestAlarm - SampleRate;
                                        }
                                    }
                                    
                                    break;
                                }
                            }
                            // Only the triggered branch sets redReading, so reaching here means no
                            // reading reached the low limit. A limit above -1000000 was read from
                            // the settings and shows in green with the set icon; otherwise the
                            // side shows "Not Set". Both outcomes report zero occurrences and zero
                            // time.
                            if (deviceStatus != redReading)
                            {
                                if (lowLimit > -1000000)
                                {
                                    deviceStatus = greenReading;
                                    deviceStatusString = lowLimit.ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString();
                                    img = alarmSet;
                                }
                                else
                                {
                                    deviceStatus = blackReading;
                                    deviceStatusString = "Not Set";
                                }
                                numberOfAlarms = 0;
                                timeInAlarms = 0; 
                            }
                        }

                        // The font carries the state: bold red for a reached limit, bold green for
                        // a set one, bold black "Not Set" when this channel has no low limit, or
                        // italic black "Not Set" when there are no alarm settings at all.
                        logoCell = new PdfPCell(new Phrase(deviceStatusString, deviceStatus));
                        logoCell.PaddingRight = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmTable1.AddCell(logoCell);

                        // The nested table fills the second column of the header row.
                        logoCell = new PdfPCell(alarmTable1);
                        logoCell.BorderColor = pdfUnitColour;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        //Table within a table for setting and triggered alarms
                        PdfPTable alarmTable2 = new PdfPTable(2);
                        alarmTable2.TotalWidth = 135f;
                        alarmTable2.LockedWidth = true;
                        alarmTable2.HorizontalAlignment = Element.ALIGN_CENTER;
                        float[] highAlarmWidth = new float[] { 75, 60 };
                        alarmTable2.SetWidths(highAlarmWidth);

                        logoCell = new PdfPCell(new Phrase("High Alarm", subHeader));
                        logoCell.PaddingLeft = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmTable2.AddCell(logoCell);

                        // The high side is built the same way as the low side, with its results
                        // kept in the variables ending in 2. It uses readings at or above
                        // highLimit, the same one-interval adjustment for time in alarm, the same
                        // run splitting, and the same one-run adjustment of the longest alarm.
                        deviceStatus = blackHeader;
                        deviceStatusString = "Not Set";
                        int numberOfAlarms2 = -1, timeInAlarms2 = -1;
                        DateTime? firstTriggered2 = null;
                        int longestAlarm2 = -1;
                        iTextSharp.text.Image img2 = notSetAlarm;

                        List<int> alarmDurations2 = new List<int>();

                        if (AlarmSettings.Rows.Count > 0)
                        {
                            double highLimit = 1000000;
                            foreach (DataRow dr in AlarmSettings.Rows)
                            {
                                if (Convert.ToInt32(dr["Channel"]) == kvp.Key)
                                {
                                    if (dr["HighAlarm"] != System.DBNull.Value)
                                    {
                                        highLimit = Convert.ToDouble(dr["HighAlarm"], CultureInfo.InvariantCulture);
                                    }

                                    
                                    DataView alarmView = new DataView(readings);
                                    // Mirror of the low-alarm logic. A DBNull HighAlarm leaves
                                    // highLimit at 1000000, so the filter matches nothing and the
                                    // high side shows "Not Set".
                                    alarmView.RowFilter = "Channel = " + dr["Channel"] + " and Reading >= " + highLimit.ToString().Replace(",", ".");
                                    alarmView.Sort = "ReadingDateTime ASC";
                                    

                                    if (alarmView.Count > 0)
                                    {
                                        img2 = alarmTriggered;
                                        timeInAlarms2 = alarmView.Count * SampleRate;
                                        if (alarmView.Count == numberOfReadings)
                                        {
                                            timeInAlarms2 -= SampleRate; //accounting for first time frame
                                        }
                                        firstTriggered2 = Convert.ToDateTime(alarmView[0]["ReadingDateTime"]);
                                        deviceStatus = redReading;
                                        deviceStatusString = highLimit.ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString();

                                        int thisCount = SampleRate;
                                        DateTime prev = Convert.ToDateTime(alarmView[0]["ReadingDateTime"]);
                                        for (int x = 1; x < alarmView.Count; x++)
                                        {
                                            double tsOfReadings = (Convert.ToDateTime(alarmView[x]["ReadingDateTime"]) - prev).TotalSeconds;
                                            if (tsOfReadings != SampleRate)
                                            {
                                                alarmDurations2.Add(thisCount);
                                                thisCount = SampleRate;
                                            }
                                            else
                                            {
                                                thisCount += SampleRate;
                                            }
                                            prev = Convert.ToDateTime(alarmView[x]["ReadingDateTime"]);
                                        }
                                        if (thisCount > 0)
                                        {
                                            alarmDurations2.Add(thisCount);
                                        }
                                    }

                                    //Identify amount of alarms

                                    numberOfAlarms2 = alarmDurations2.Count;
                                    foreach (int i in alarmDurations2)
                                    {
                                        if (i > longestAlarm2)
                                        {
                                            longestAlarm2 = i;
                                        }
                                    }
                                    if (alarmDurations2.Count == 1)
                                    {
                                        if (alarmDurations2[0] > (numberOfReadings - 1) * SampleRate)
                                        {
                                            longestAlarm2 = longestAlarm2 - SampleRate;
                                        }
                                    }
                                    break;
                                }
                            }
                            // As on the low side, redReading here means a high reading was found.
                            if (deviceStatus != redReading)
                            {
                                // A highLimit below 1000000 means the limit was set but never
                                // reached.
                                if (highLimit < 1000000)
                                {
                                    deviceStatus = greenReading;
                                    deviceStatusString = highLimit.ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString();
                                    img2 = alarmSet;
                                }
                                else
                                {
                                    deviceStatus = blackReading;
                                    deviceStatusString = "Not Set";
                                }
                                numberOfAlarms2 = 0;
                                timeInAlarms2 = 0;
                            }
                        }

                        logoCell = new PdfPCell(new Phrase(deviceStatusString, deviceStatus));
                        logoCell.PaddingRight = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmTable2.AddCell(logoCell);

                        logoCell = new PdfPCell(alarmTable2);
                        logoCell.PaddingTop = -2;
                        logoCell.BorderColor = pdfUnitColour;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        // Row 1 starts here. Cells in the first column keep grey side borders and
                        // no top or bottom border, so the column reads as one framed panel down to
                        // the standard deviation value, which closes it with a bottom border.
                        logoCell = new PdfPCell(new Phrase("Minimum", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        //Table within a table for alarm occurrences
                        PdfPTable alarmOccur1 = new PdfPTable(2);
                        alarmOccur1.TotalWidth = 135f;
                        alarmOccur1.LockedWidth = true;
                        alarmOccur1.HorizontalAlignment = Element.ALIGN_CENTER;
                        float[] alarmOccur1Width = new float[] { 100, 35 };
                        alarmOccur1.SetWidths(alarmOccur1Width);

                        logoCell = new PdfPCell(new Phrase("Alarm Occurrences", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmOccur1.AddCell(logoCell);

                        // img shows the low side's state (not set, set or triggered) next to its
                        // occurrence count.
                        logoCell = new PdfPCell(img);
                        logoCell.Border = 0;
                        logoCell.PaddingRight = 5;
                        logoCell.PaddingTop = 2;
                        logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmOccur1.AddCell(logoCell);

                        logoCell = new PdfPCell(alarmOccur1);
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.BorderColorLeft = white;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        //Table within a table for alarm occurrences
                        PdfPTable alarmOccur2 = new PdfPTable(2);
                        alarmOccur2.TotalWidth = 135f;
                        alarmOccur2.LockedWidth = true;
                        alarmOccur2.HorizontalAlignment = Element.ALIGN_CENTER;
                        float[] alarmOccur2Width = new float[] { 100, 35 };
                        alarmOccur2.SetWidths(alarmOccur2Width);

                        logoCell = new PdfPCell(new Phrase("Alarm Occurrences", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.Border = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmOccur2.AddCell(logoCell);

                        logoCell = new PdfPCell(img2);
                        logoCell.Border = 0;
                        logoCell.PaddingRight = 5;
                        logoCell.PaddingTop = 2;
                        logoCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        alarmOccur2.AddCell(logoCell);

                        logoCell = new PdfPCell(alarmOccur2);
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.BorderColorLeft = white;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        // Row 0 of readingsView is the lowest reading, and the earliest among
                        // equals, so no separate search is needed.
                        Phrase minPhrase = new Phrase();
                        minPhrase.Add(new Chunk(Convert.ToDouble(readingsView[0]["Reading"], CultureInfo.InvariantCulture).ToString("N" + noDps) + readingsView[0]["ChannelUnit"].ToString(), title));
                        minPhrase.Add(new Chunk("  " + getDate(Convert.ToDateTime(readingsView[0]["ReadingDateTime"]), dateformat, timeformat), label));
                        logoCell = new PdfPCell(minPhrase);
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.PaddingBottom = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        // -1 survives only when AlarmSettings has no rows, giving "N/A"; otherwise
                        // the run count or 0 is printed.
                        if (numberOfAlarms > -1)
                        {
                            logoCell = new PdfPCell(new Phrase(numberOfAlarms.ToString(), label));
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase("N/A", label));
                        }
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.BorderColorLeft = white;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        if (numberOfAlarms2 > -1)
                        {
                            logoCell = new PdfPCell(new Phrase(numberOfAlarms2.ToString(), label));
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase("N/A", label));
                        }
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingLeft = 5;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        logoCell = new PdfPCell(new Phrase("Maximum", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);


                        logoCell = new PdfPCell(new Phrase("Total time in alarm", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        logoCell = new PdfPCell(new Phrase("Total time in alarm", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);


                        Phrase maxPhrase = new Phrase();
                        // A second view, sorted by descending value and then ascending time, so
                        // row 0 is the highest reading at the earliest time it occurred. The dew
                        // point box, by contrast, keeps the latest time for equal maxima.
                        DataView maxView = new DataView(readings);
                        maxView.RowFilter = "Channel = " + kvp.Key;
                        maxView.Sort = "Reading desc, ReadingDateTime asc";
                        maxPhrase.Add(new Chunk(Convert.ToDouble(maxView[0]["Reading"]).ToString("N" + noDps) + maxView[0]["ChannelUnit"].ToString(), title));
                        maxPhrase.Add(new Chunk("  " + getDate(Convert.ToDateTime(maxView[0]["ReadingDateTime"]), dateformat, timeformat), label));
                        logoCell = new PdfPCell(maxPhrase);
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);
                        // getElapsed formats the seconds at a precision set by the sample rate; 0
                        // and -1 both print "N/A".
                        logoCell = new PdfPCell(new Phrase(getElapsed(timeInAlarms, SampleRate), label));
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.BorderColorLeft = white;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);
                        logoCell = new PdfPCell(new Phrase(getElapsed(timeInAlarms2, SampleRate), label));
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.BorderColorLeft = white;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        // Whichever branch runs, it must add exactly one cell to the 300-wide
                        // first column, or every later cell shifts into the wrong column. With
                        // showMeanKinetic that cell nests two columns to add mean kinetic
                        // temperature.
                        if (showMeanKinetic)
                        {
                            // alarmTable1 is reused for a new 300-point table. The low-alarm table
                            // built earlier was already placed in a cell, so reassigning the
                            // variable leaves that cell unchanged. Widths 125 and 175 split the
                            // column between the average and the mean kinetic temperature.
                            alarmTable1 = new PdfPTable(2);
                            alarmTable1.TotalWidth = 300f;
                            alarmTable1.LockedWidth = true;
                            alarmTable1.HorizontalAlignment = Element.ALIGN_CENTER;
                            float[] alarmTable1Width = new float[] { 125, 175 };
                            alarmTable1.SetWidths(alarmTable1Width);
                            logoCell = new PdfPCell(new Phrase("Average Reading", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.Border = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            alarmTable1.AddCell(logoCell);
                            logoCell = new PdfPCell(new Phrase("Mean Kinetic Temperature", grey));
                            logoCell.Border = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            alarmTable1.AddCell(logoCell);
                            logoCell = new PdfPCell(alarmTable1);
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase("Average Reading", grey));
                            logoCell.PaddingLeft = 5;
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                        }

                        logoCell = new PdfPCell(new Phrase("First Alarm Triggered", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        logoCell = new PdfPCell(new Phrase("First Alarm Triggered", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);


                        // readingsView has at least one row here, so getAverage does not divide by
                        // zero.
                        double averageT = getAverage(readingsView);

                        if (showMeanKinetic)
                        {
                            alarmTable1 = new PdfPTable(2);
                            alarmTable1.TotalWidth = 300f;
                            alarmTable1.LockedWidth = true;
                            alarmTable1.HorizontalAlignment = Element.ALIGN_CENTER;
                            float[] alarmTable1Width2 = new float[] { 125, 175 };
                            alarmTable1.SetWidths(alarmTable1Width2);
                            logoCell = new PdfPCell(new Phrase(averageT.ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                            logoCell.PaddingLeft = 5;
                            logoCell.Border = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            alarmTable1.AddCell(logoCell);
                            Phrase meanTemp = new Phrase();
                            char deltaChar = '\u0394';
                            // meanKinetic gets the unit text so Fahrenheit channels are converted
                            // before and after the calculation. The line reads: the value and
                            // unit, then " (", the delta in deltaFont, then "H" and DeltaHConstant
                            // as passed in. For example, 1000 gives " (ΔH1000)".
                            meanTemp.Add(new Chunk(meanKinetic(readingsView, DeltaHConstant, readingsView[0]["ChannelUnit"].ToString()).ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                            meanTemp.Add(new Chunk(" (", label));
                            meanTemp.Add(new Chunk(deltaChar, deltaFont));
                            meanTemp.Add(new Chunk("H" + DeltaHConstant + ")", label));
                            logoCell = new PdfPCell(meanTemp);
                            logoCell.Border = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            alarmTable1.AddCell(logoCell);
                            logoCell = new PdfPCell(alarmTable1);
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase(averageT.ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                            logoCell.PaddingLeft = 5;
                            logoCell.PaddingBottom = 5;
                            logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                            logoCell.UseVariableBorders = true;
                            logoCell.BorderColorLeft = pdfUnitColour;
                            logoCell.BorderColorRight = pdfUnitColour;
                            logoCell.BorderWidthTop = 0;
                            logoCell.BorderWidthBottom = 0;
                            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                            channelInfoTable.AddCell(logoCell);
                        }

                        // firstTriggered is set only when a low reading matched, so a limit that
                        // is set but never reached, or not set at all, prints "N/A".
                        if (firstTriggered != null)
                        {
                            logoCell = new PdfPCell(new Phrase(getDate(firstTriggered.Value, dateformat, timeformat), label));
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase("N/A", label));
                        }
                        logoCell.UseVariableBorders = true;
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);
                        if (firstTriggered2 != null)
                        {
                            logoCell = new PdfPCell(new Phrase(getDate(firstTriggered2.Value, dateformat, timeformat), label));
                        }
                        else
                        {
                            logoCell = new PdfPCell(new Phrase("N/A", label));
                        }
                        logoCell.UseVariableBorders = true;
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);


                        logoCell = new PdfPCell(new Phrase("Standard Deviation", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        logoCell = new PdfPCell(new Phrase("Longest Alarm", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        logoCell = new PdfPCell(new Phrase("Longest Alarm", grey));
                        logoCell.PaddingLeft = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderWidthBottom = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);



                        // Population standard deviation of the same sorted readings; the order
                        // does not affect it.
                        double stDevT = stDev(readingsView);

                        logoCell = new PdfPCell(new Phrase(stDevT.ToString("N" + noDPsCalc) + readingsView[0]["ChannelUnit"].ToString(), title));
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorLeft = pdfUnitColour;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderColorBottom = pdfUnitColour;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);
                        // longestAlarm is in seconds; -1 (no runs, or no settings) prints "N/A".
                        logoCell = new PdfPCell(new Phrase(getElapsed(longestAlarm, SampleRate), label));
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.BorderColorBottom = pdfUnitColour;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);
                        logoCell = new PdfPCell(new Phrase(getElapsed(longestAlarm2, SampleRate), label));
                        logoCell.PaddingLeft = 5;
                        logoCell.PaddingBottom = 5;
                        logoCell.UseVariableBorders = true;
                        logoCell.PaddingTop = -2;//Amount of padding from the top of the cell
                        logoCell.BorderColorLeft = white;
                        logoCell.BorderColorRight = pdfUnitColour;
                        logoCell.BorderColorBottom = pdfUnitColour;
                        logoCell.BorderWidthTop = 0;
                        logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
                        logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                        channelInfoTable.AddCell(logoCell);

                        // The nine rows (0 to 8) are drawn with their top at deviceTop, and the
                        // next box starts 135 points lower.
                        channelInfoTable.WriteSelectedRows(0, 10, 10, deviceTop, cb);
                        deviceTop = deviceTop - 135;
                    }
                }
            }

            // If less than 200 points remain under the last box, the graph goes to a new page, so
            // its scaled height is at least 180 points (deviceTop minus the 20-point gap).
            if (deviceTop < 200)
            {
                pdfSummary.NewPage();
                deviceTop = 830;
            }

            // The graph is handed over as PNG bytes; its transparent pixels show the white page.
            MemoryStream graphPng = new MemoryStream();
            GraphImage.Save(graphPng, ImageFormat.Png);
            iTextSharp.text.Image imgGraph = iTextSharp.text.Image.GetInstance(graphPng.ToArray());
            // The image is scaled to fit inside 570 points wide by deviceTop - 20 high, keeping
            // its aspect ratio. For example, with deviceTop at 420 the box is 570 by 400.
            imgGraph.ScaleToFit(570, deviceTop - 20);

            PdfPTable graphTable = new PdfPTable(1);
            graphTable.TotalWidth = 570f;
            graphTable.LockedWidth = true;
            graphTable.HorizontalAlignment = Element.ALIGN_CENTER;
            PdfPCell imgCell = new PdfPCell(imgGraph);
            imgCell.Border = 0;
            imgCell.HorizontalAlignment = Element.ALIGN_CENTER;
            imgCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            graphTable.AddCell(imgCell);
       
            // The graph's top sits 20 points under the last channel box.
            graphTable.WriteSelectedRows(0, 1, 10, deviceTop - 20, cb);
            // GraphImage must not be null when passed in. After this dispose, the caller's bitmap
            // is no longer usable, while the PNG bytes already hold the image.
            GraphImage.Dispose();

            // Closing the document finishes the PDF, writing its closing structures into summary;
            // this must happen before the stream is returned.
            pdfSummary.Close();
            return summary;
        }

        /// <summary>
        /// Celsius to Fahrenheit, rounded to noDPs. With noDPs 1, 25 gives 77.0, and 21.37 gives
        /// 70.466, rounded to 70.5.
        /// </summary>
        static double ctof(double c)
        {
            return Math.Round((1.8 * c) + 32, noDPs);
        }
        /// <summary>
        /// Fahrenheit to Celsius, rounded to noDPs. With noDPs 1, 98.6 gives 66.6 times 5/9, which
        /// is 37.0.
        /// </summary>
        static double ftoc(double f)
        {
            try
            {
                // 5 / 9.0 keeps the division in floating point; with two integers it would be 0.
                double tempInC = (f - 32) * (5 / 9.0);
                return Math.Round(tempInC, noDPs);
               
            }
            catch
            {
                return -300;
            }
        }
        /// <summary>
        /// Arithmetic mean of the view's Reading column. Values are read with the invariant
        /// culture, so text such as "21.5" parses the same under every locale. An empty view gives
        /// 0 / 0, which is NaN for doubles.
        /// </summary>
        static double getAverage(DataView readings)
        {
            double average = 0;
            for (int x = 0; x < readings.Count; x++)
            {
                double value = Convert.ToDouble(readings[x]["Reading"], CultureInfo.InvariantCulture);

                average = average + value;
            }

            return average / readings.Count;
        }

        /// <summary>
        /// An empty list returns 0 instead of dividing by zero.
        /// </summary>
        static double Mean(List<double> Values)
        {
            if (Values.Count == 0)
                return 0;

            double result = 0;
            for (int i = 0; i < Values.Count; i++)
            {
                result += Values[i];
            }

            return result / Values.Count;
        }

        /// <summary>
        /// Population variance: the squared distances from the mean divided by the count. Example
        /// {2, 4, 6}: the mean is 4, the squares are 4 + 0 + 4 = 8, and the variance is 8 / 3 =
        /// 2.667. A null or empty list returns 0.
        /// </summary>
        static double Variance(List<double> Values)
        {
            if (Values == null || Values.Count == 0)
                return 0;

            double mean = Mean(Values);
            double result = 0;

            for (int i = 0; i < Values.Count; i++)
            {
                result += Math.Pow(Values[i] - mean, 2);
            }

            return result / Values.Count;
        }

        /// <summary>
        /// Square root of the population variance; for {2, 4, 6} this is about 1.633.
        /// </summary>
        static double StandardDeviation(List<double> Values)
        {
            return Math.Sqrt(Variance(Values));
        }
        /// <summary>
        /// Copies the view's Reading column into a list for StandardDeviation; used by the standard
        /// channel box.
        /// </summary>
        static double stDev(DataView readings)
        {
            List<double> values = new List<double>();
            for (int x = 0; x < readings.Count; x++)
            {
                values.Add(Convert.ToDouble(readings[x]["Reading"], CultureInfo.InvariantCulture));
            }
            return StandardDeviation(values);
        }

        /// <summary>
        /// Mean kinetic temperature: Tk = (ΔH/R) / -ln(mean of e^(-ΔH/(R·T))) with T in kelvin and
        /// R = 8.314472 J/(mol·K). If every reading is 25 °C, the result is 25 °C.
        /// </summary>
        static double meanKinetic(DataView readings, double DeltaHConstant, string unit)
        {
            // deltaHOverR is the numerator of the final formula. The loop adds one exponential
            // term per reading, with each temperature in kelvin (Celsius plus 273.15).
            double deltaHOverR = DeltaHConstant / 8.314472;
            double E = 0;
            for (int i = 0; i < readings.Count; i++)
            {
                double temperature = Convert.ToDouble(readings[i]["Reading"], CultureInfo.InvariantCulture);
                // Any unit text containing "f", in either case, counts as Fahrenheit. Such
                // readings go through ftoc first, which also rounds them to noDPs.
                if (unit.ToLower().Contains("f"))
                {
                    temperature = ftoc(temperature);
                }
                E += Math.Exp(-DeltaHConstant / (8.314472 * (temperature + 273.15)));
            }
            // Dividing by the count gives the mean of the terms. The caller ensures at least one
            // reading, so the count is not zero here.
            E = E / readings.Count;
            double L = -Math.Log(E);
            double result = deltaHOverR / L;
            result = result - 273.15;
            // For Fahrenheit channels the Celsius result is converted back and rounded to noDPs;
            // Celsius results are returned unrounded and formatted by the caller. Example: every
            // reading at 77 °F becomes 25 °C, the mean kinetic temperature is 25 °C, and ctof
            // gives 77.0.
            if (unit.ToLower().Contains("f"))
            {
                return ctof(result);
            }
            else
            {
                return result;
            }
        }
        static double dewPoint(double temperature, double humidity)
        {
            double a = 0.66077 + (7.5 * temperature / (237.3 + temperature)) + Math.Log10(humidity) - 2;
            return ((0.66077 - a) * 237.3) / (a - 8.16077);
        }

        /// <summary>
        /// Turns a number of seconds into text such as "1d, 2h, 30m". The sample rate sets the
        /// finest unit shown: days only for a rate of one day or more, down to hours for an hour or
        /// more, minutes for a minute or more, and seconds below that. Larger units are omitted
        /// until the first non-zero one, but once a unit is printed every finer unit follows, even
        /// if zero. Zero or negative durations, including the -1 values, return "N/A".
        /// </summary>
        static string getElapsed(int duration, int sampleRate)
        {
            if (duration > 0)
            {
                // Example: 200000 s at a daily rate is 2.3 days, floored to "2d".
                if (sampleRate >= 3600*24)
                {
                    string result = "";
                    int days = Convert.ToInt32(Math.Floor(duration / (3600.0 * 24.0)));
                    result = days + "d";

                    return result;
                }
                else if (sampleRate >= 3600)
                {
                    // Example at an hourly rate: 90000 s gives "1d, 1h", and 1800 s gives "0h",
                    // since hours are floored and printed even when zero.
                    string result = "";
                    if (duration >= (3600*24))
                    {
                        int days = Convert.ToInt32(Math.Floor(duration / (3600.0 * 24.0)));
                        result = days + "d";
                        duration -= (days * 3600) * 24;
                    }

                    int hours = Convert.ToInt32(Math.Floor(duration / 3600.0));
                    if (result == "")
                    {
                        result = hours + "h";
                    }
                    else
                    {
                        result = result + ", " + hours + "h";
                    }

                    return result;
                }
                else if (sampleRate >= 60)
                {
                    // Example at a 60-second rate: 86460 s gives "1d, 0h, 1m", with hours printed
                    // as zero because days were printed; 540 s gives "9m".
                    string result = "";
                    if (duration >= (3600 * 24))
                    {
                        int days = Convert.ToInt32(Math.Floor(duration / (3600.0 * 24.0)));
                        result = days + "d";
                        duration -= (days * 3600) * 24;
                    }
                    if (duration >= 3600 || result != "")
                    {
                        int hours = Convert.ToInt32(Math.Floor(duration / 3600.0));
                        if (result == "")
                        {
                            result = hours + "h";
                        }
                        else
                        {
                            result = result + ", " + hours + "h";
                        }
                        duration -= hours * 3600;
                    }

                    int minutes = Convert.ToInt32(Math.Floor(duration / 60.0));
                    if (result == "")
                    {
                        result = minutes + "m";
                    }
                    else
                    {
                        result = result + ", " + minutes + "m";
                    }

                    return result;

                }
                else
                {
                    // Example at a 10-second rate: 3725 s gives "1h, 2m, 5s", and 45 s gives
                    // "45s".
                    string result = "";
                    if (duration >= (3600 * 24))
                    {
                        int days = Convert.ToInt32(Math.Floor(duration / (3600.0 * 24.0)));
                        result = days + "d";
                        duration -= (days * 3600) * 24;
                    }
                    if (duration >= 3600 || result != "")
                    {
                        int hours = Convert.ToInt32(Math.Floor(duration / 3600.0));
                        if (result == "")
                        {
                            result = hours + "h";
                        }
                        else
                        {
                            result = result + ", " + hours + "h";
                        }
                        duration -= hours * 3600;
                    }
                    if (duration >= 60 || result != "")
                    {
                        int minutes = Convert.ToInt32(Math.Floor(duration / 60.0));
                        if (result == "")
                        {
                            result = minutes + "m";
                        }
                        else
                        {
                            result = result + ", " + minutes + "m";
                        }
                        duration -= minutes * 60;
                    }

                    // Seconds always close the text at this rate, so 3600 s gives "1h, 0m, 0s".
                    if (result != "")
                    {
                        result = result + ", " + duration + "s";
                    }
                    else
                    {
                        result = duration + "s";
                    }
                    return result;
   
                }
            }
            else
            {
                return "N/A";
            }
        }

        /// <summary>
        /// Formats a timestamp as time then date. With both formats, the two are joined with a
        /// space and applied as one custom format, and a format string that .NET rejects puts the
        /// exception's message into the report instead. With one format, that part uses it and the
        /// other uses the culture's long time or short date, falling back to both defaults if the
        /// format is rejected. With neither, both defaults are used. The format strings must not be
        /// null, because each is trimmed.
        /// </summary>
        static string getDate(DateTime datein, string dateformat, string timeformat)
        {   
            string result = "";
            if (timeformat.Trim() != "" && dateformat.Trim() != "")
            {
                try
                {
                    // Example: timeformat "HH:mm" and dateformat "dd/MM/yyyy" combine to "HH:mm
                    // dd/MM/yyyy", giving a 24-hour time followed by the date.
                    string totalFormat = timeformat + " " + dateformat;
                    result = datein.ToString(totalFormat);
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
            }
            else if (timeformat.Trim() != "")
            {
                try
                {
                    result = datein.ToString(timeformat) + " " + datein.ToShortDateString();
                }
                catch
                {
                    result = datein.ToLongTimeString() + " " + datein.ToShortDateString();
                }
            }
            else if (dateformat.Trim() != "")
            {
                try
                {
                    result = datein.ToLongTimeString() + " " + datein.ToString(dateformat);
                }
                catch
                {
                    result = datein.ToLongTimeString() + " " + datein.ToShortDateString();
                }
            }
            else
            {
                result = datein.ToLongTimeString() + " " + datein.ToShortDateString();
            }
            return result;
        
        
        }

        /// <summary>
        /// Rebuilds sampleRates with the 16 rates, in seconds, that have their own labels, from 1
        /// second to 12 hours. A new dictionary is created first because Add throws on a key
        /// already present, which would happen on the second call if the old one were reused.
        /// </summary>
        static void setupConstants()
        {
            sampleRates = new Dictionary<int, string>();
            sampleRates.Add(1, "1 Second");
            sampleRates.Add(10, "10 Seconds");
            sampleRates.Add(20, "20 Seconds");
            sampleRates.Add(30, "30 Seconds");
            sampleRates.Add(60, "1 Minute");
            sampleRates.Add(120, "2 Minutes");
            sampleRates.Add(300, "5 Minutes");
            sampleRates.Add(600, "10 Minutes");
            sampleRates.Add(900, "15 Minutes");
            sampleRates.Add(1200, "20 Minutes");
            sampleRates.Add(1800, "30 Minutes");
            sampleRates.Add(3600, "1 Hour");
            sampleRates.Add(7200, "2 Hours");
            sampleRates.Add(14400, "4 Hours");
            sampleRates.Add(21600, "6 Hours");
            sampleRates.Add(43200, "12 Hours");


        }
    }
}
