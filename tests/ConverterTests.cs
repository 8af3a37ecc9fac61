/*
 * Checks BinaryToCsvConverter on hand-written log files, each a list of lines of dash-separated
 * hex bytes in a new temp folder; a successful conversion writes a csv with the same name beside
 * the bin file. Dispose deletes that folder after each test.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "converter-tests", Guid.NewGuid().ToString())).FullName;

        // Header: start marker, version 1, start time 7, no delay, then the rates: 800 Hz, 100 ms,
        // 800 ms and 1 s.
        private const string Header = "55-55-55-55-01-07-00-00-00-00-00-00-00-01-64-01-01";

        /// <summary>
        /// Fails the test unless the conversion reports Success, then returns the csv text.
        /// </summary>
        private string Convert(params string[] lines)
        {
            var bin = Path.Combine(_folder, "SCD_Log_Board_1.bin");
            File.WriteAllLines(bin, lines);
            Assert.Equal(FileConversionStatus.Success, new BinaryToCsvConverter().Convert(bin));
            return File.ReadAllText(Path.ChangeExtension(bin, ".csv"));
        }

        [Fact]
        public void ConvertsALogToCsvBesideItWithOneRowARecordAndTheCounts()
        {
            // The header, a line of four FF bytes, then three records, from which the asserts
            // expect one accelerometer row and one temperature row.
            var csv = Convert(Header, "FF-FF-FF-FF", "51-34-12-20-00-0A-00-F6-FF", "08-00-00-00-00-00", "2A-00-00-00-AA-AA-AA-AA-FF-FF");
            // Newlines are normalised first, so this check holds whatever Environment.NewLine is.
            Assert.Contains("Container version: 1\r\nUnix timeStamp: 7", csv.Replace(Environment.NewLine, "\r\n"));
            Assert.Contains("Accelerometer ODR:800Hz", csv);
            Assert.Contains("Light ODR: 800Ms", csv);
            Assert.Contains("Accelerometer, 74565,2,10,-10", csv);
            Assert.Contains("Temperature,0,,0", csv);
            Assert.Contains("Total accelerometer packet count: 1\nTotal magnetometer packet count: 0\nTotal light sensor packet count: 0\nTotal temperature sensor packet count: 1", csv);
        }

        [Fact]
        public void ALogWithoutTheStartMarkerWithABrokenByteOrWhoseCsvCannotBeWrittenIsAnError()
        {
            var bin = Path.Combine(_folder, "SCD_Log_Board_2.bin");
            // Three error cases on one file: the start marker changed in its last byte, a record
            // with the non-hex digit G, and a directory already in the place of the csv.
            File.WriteAllLines(bin, new[] { Header.Replace("55-55-55-55", "55-55-55-54"), "08-00-00-00-00-00", "2A-00-00-00-AA-AA-AA-AA" });
            Assert.Equal(FileConversionStatus.Error, new BinaryToCsvConverter().Convert(bin));
            File.WriteAllLines(bin, new[] { Header, "08-00-0G-00-00-00", "2A-00-00-00-AA-AA-AA-AA" });
            Assert.Equal(FileConversionStatus.Error, new BinaryToCsvConverter().Convert(bin));
            File.WriteAllLines(bin, new[] { Header, "08-00-00-00-00-00", "2A-00-00-00-AA-AA-AA-AA" });
            Directory.CreateDirectory(Path.ChangeExtension(bin, ".csv"));
            Assert.Equal(FileConversionStatus.Error, new BinaryToCsvConverter().Convert(bin));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
