/*
 * Round-trips test logs through the CSV exporter and importer, and checks the tokenizer that
 * splits each line. Import builds an importer over every field mapping and feeds it the text as a
 * UTF-8 stream, so the header row decides which mapping reads each column. Rows that fail are
 * reported with their position while the other rows still parse.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PoolMath;
using Xunit;

namespace CydeBex.Tests.PoolMath
{
    public class CsvTests
    {
        static Task<TestLogImportResults> Import(string csv) =>
            new CsvImporter().Import(TestLogImport.FIELD_MAPPINGS.ToArray(), new MemoryStream(Encoding.UTF8.GetBytes(csv)));

        [Fact]
        public async Task ExportedLogsReadBackThroughTheFieldMappings()
        {
            // Every export option is switched on, so the header and lines carry all the columns
            // the mappings read back.
            var exporter = new CsvExporter(true, true, true, true, true, true, true, true, true, true, true, true);
            var log = new TestLogImport
            {
                Timestamp = new DateTime(2026, 6, 1, 14, 30, 0),
                FreeChlorine = 4.5, Ph = 7.6, TotalAlkalinity = 80, CalciumHardness = 350, Cya = 40,
                CombinedChlorine = 0.5, Salt = 3200, Borates = 50, WaterTemp = 82, Pressure = 12, FlowRate = 40,
                SWGCellPercent = 35, CSI = -0.1, Backwashed = true, Brushed = true, Notes = "Clear, blue"
            };
            // A note ending in a quoted word keeps its quotes and its column.
            var quoted = new TestLogImport { Timestamp = log.Timestamp, FreeChlorine = 3, Notes = "Said \"ok\"" };
            var csv = exporter.GetHeader() + "\n" + exporter.GetLine(log) + "\n" + exporter.GetLine(quoted) + "\n";

            var result = await Import(csv);

            Assert.Empty(result.Failed);
            // The quotes inside the note survive export and import, and the note stays in its own
            // column.
            Assert.Equal("Said \"ok\"", result.Parsed[1].Notes);
            Assert.Equal(2, result.Parsed.Count);
            var row = result.Parsed[0];
            Assert.Equal(log.Timestamp, row.Timestamp);
            Assert.Equal(4.5, row.FreeChlorine);
            Assert.Equal(7.6, row.Ph);
            Assert.Equal(350, row.CalciumHardness);
            Assert.Equal(0.5, row.CombinedChlorine);
            Assert.Equal(12, row.Pressure);
            Assert.Equal(40, row.FlowRate);
            Assert.Equal(35, row.SWGCellPercent);
            Assert.Equal(-0.1, row.CSI);
            Assert.True(row.Backwashed);
            // CleanedFilter was never set, so it reads back false; only the flags set to true come
            // back true.
            Assert.False(row.CleanedFilter);
            Assert.Equal("Clear, blue", row.Notes);
        }

        [Fact]
        public async Task BadCellFailsItsRowOnly()
        {
            // The blank line between the two data rows is skipped without being reported as a
            // failure.
            var result = await Import("Date,FC,pH\n2026-06-01,abc,7.5\n\n2026-06-02,3,7.4\n");

            var failure = Assert.Single(result.Failed);
            Assert.Equal(2, failure.Line);
            Assert.Equal(2, failure.Column);
            Assert.Equal("FreeChlorine has invalid value of 'abc'", failure.ErrorDescription);
            var row = Assert.Single(result.Parsed);
            Assert.Equal(3, row.FreeChlorine);
        }

        [Fact]
        public void Tokenizer_QuotesDelimitersAndEmptyFields()
        {
            var tokenizer = new StringTokenizer();
            Assert.Equal(new[] { "a", "4.5", "x, \"y\" z" }, tokenizer.Tokenize("\"a\",4.5,\"x, \"\"y\"\" z\""));
            // An empty field between delimiters comes back as null, not an empty string.
            Assert.Equal(new[] { "a", null, "b" }, tokenizer.Tokenize("a,,b"));
            // A tab splits fields just as a comma does.
            Assert.Equal(new[] { "a", "b" }, tokenizer.Tokenize("a\tb"));
            Assert.Equal(new[] { null, "4.5" }, tokenizer.Tokenize(",4.5"));
            // Inside quotes a doubled quote is one literal quote, so the field before the comma is
            // a followed by one quote.
            Assert.Equal(new[] { "a\"", "b" }, tokenizer.Tokenize("\"a\"\"\",b"));
        }
    }
}
