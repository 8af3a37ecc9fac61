/*
 * Turns a recorded sensor log into a CSV report. Convert reads a text file of '-'-separated hex
 * bytes, rebuilds the byte stream, cuts off the trailing end time and end marker, and passes the
 * bytes to ConvertBinToCsv. That method checks the start marker and writes the header fields. It
 * then reads records whose first byte's low nibble selects the sensor and whose high nibble starts
 * a 24-bit timestamp. The parse helpers decode each record into a shared StringBuilder, and the
 * report is written beside the input only if every byte was consumed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Model;
using UnityEngine;

public class BinaryToCsvConverter
{
    /// <summary>
    /// Per-sensor record counters, zeroed at the start of each ConvertBinToCsv call and printed in
    /// the report footer.
    /// </summary>
    private long AccelDataCount;
    private long MagnetoDataCount;
    private long LightDataCount;
    private long TemperatureDataCount;

    /// <summary>
    /// The data must begin with these four bytes, or ConvertBinToCsv returns Error.
    /// </summary>
    private readonly byte[] Start_Marker = { 0x55, 0x55, 0x55, 0x55 };
    /// <summary>
    /// Convert searches backwards for these four bytes to find where the record data ends.
    /// </summary>
    private readonly byte[] End_Marker = { 0xAA, 0xAA, 0xAA, 0xAA };
    /// <summary>
    /// ConvertBinToCsv and the parse helpers all append to this buffer. It is replaced at the start
    /// of each conversion, so two conversions on one instance must not overlap.
    /// </summary>
    private StringBuilder outPutFileContent = new StringBuilder();

    public BinaryToCsvConverter()
    {
    }

    /// <summary>
    /// Convert the recorded .dat files to a CSV format
    /// can be opened in MS Excel for analysis.
    /// It converts the read values to vlaues readable by app.
    /// </summary>
    /// <param name="fileName"> name of the .dat file which will be read, parsed and converted to .csv</param>
    /// <returns> file conversion status</returns>
    ///
    public FileConversionStatus Convert(string fileName)
    {
        try
        {
            List<byte> newFile = new List<byte>();
            var allLines = File.ReadAllLines(fileName).ToList();
            for (int i = 0; i < allLines.Count; i++)
            {
                var currentLine = allLines[i].Split('-');
                // A line whose tokens are all equal, such as "AB-AB-AB", is skipped whole, as is
                // any single-token or empty line.
                if (currentLine.All(a => a == currentLine[0]))
                {
                    continue;
                }
                else
                {
                    foreach (var b in currentLine)
                    {
                        if (!string.IsNullOrEmpty(b))
                        {
                            // Empty tokens, such as those from a trailing '-', are ignored. Any
                            // other non-hex token makes byte.Parse throw, and Convert returns
                            // Error.
                            newFile.Add(byte.Parse(b, NumberStyles.HexNumber));
                        }
                    }
                }
            }

            // Scans from the end for the last run of four 0xAA bytes.
            for (int index = newFile.Count - 1; index > 0; index--)
            {
                if (newFile[index] == 0xAA && newFile[index - 1] == 0xAA && newFile[index - 2] == 0xAA && newFile[index - 3] == 0xAA)
                {
                    int EndTime = BitConverter.ToInt32(newFile.GetRange(index - 7, 4).ToArray(), 0);

                    // Removes the four bytes before the marker together with the marker itself.
                    // For example, with 100 bytes and the marker ending at index 99, bytes 92 to
                    // 99 go and 92 remain. If no marker is found, nothing is cut.
                    newFile.RemoveRange(index - 7, newFile.Count - (index - 7));
                    break;
                }
            }


            // Drops the last four characters of the name, so "run.dat" becomes "run".
            // ConvertBinToCsv then adds ".csv".
            return ConvertBinToCsv(newFile.ToArray(), fileName.Substring(0, (fileName.Length - 4)));
        }
        catch (Exception exp)
        {
            Debug.Log("Error while converting reading data:" + exp.Message);
            // Any exception from reading, hex parsing or trimming ends here, is logged, and gives
            // Error.
            return FileConversionStatus.Error;

        }
    }

    ///<summary>
    ///Convert the bin files to a readable format in CS file which can be saved to a CSV file
    /// </summary>
    /// <param name="binFile">the fle which has been to be converted</param>
    /// <returns>bool specifying conversion status</returns>
    /// 
    private FileConversionStatus ConvertBinToCsv(byte[] binFile, string outPutFileNameToUse)
    {
        try
        {
            using (var ms = new MemoryStream(binFile))
            {
                using (var inputStream = new BinaryReader(ms))
                {
                    // Reset so that text from an earlier conversion does not carry into this
                    // report.
                    outPutFileContent = new StringBuilder();
                    //Padding marker
                    var binFileStartMarker = inputStream.ReadBytes(4);
                    // The header is 4 marker bytes, 1 version byte, 4 timestamp bytes and 4
                    // start-delay bytes. One ODR byte each follows for the accelerometer,
                    // magnetometer, light and temperature sensors, 17 bytes in all.
                    if (!binFileStartMarker.SequenceEqual(Start_Marker))
                    {
                        Debug.Log("Start marker not matching");
                        return FileConversionStatus.Error;
                    }
                    // The four 0x55 bytes print as 55555555.
                    outPutFileContent.AppendLine("Start marker:" + BitConverter.ToUInt32(binFileStartMarker, 0).ToString("X2"));
                    //Version information
                    //version
                    var csvContainerVersion = inputStream.ReadByte();
                    outPutFileContent.AppendLine("Container version: " + csvContainerVersion);
                    //timestamp
                    var csvContainerStartTime = inputStream.ReadBytes(4);
                    // BitConverter reads multi-byte header fields in the machine's byte order.
                    outPutFileContent.AppendLine("Unix timeStamp: " + BitConverter.ToInt32(csvContainerStartTime, 0));
                    var startDelayBytes = inputStream.ReadBytes(4);
                    outPutFileContent.AppendLine("Start Delay: " + BitConverter.ToUInt32(startDelayBytes, 0));
                    //ODr 
                    //accelerometer
                    var accelOdr = inputStream.ReadByte();
                    // The byte is cast to AccelerometerOdr, and the first character of the
                    // resulting name is dropped.
                    var accelOdrToUse = ((AccelerometerOdr)accelOdr).ToString().Substring(1);
                    outPutFileContent.AppendLine("Accelerometer ODR:" + accelOdrToUse);
                    //Magnetometer
                    var magnetoOdr = inputStream.ReadByte();
                    outPutFileContent.AppendLine("Magnetometer ODR: " + magnetoOdr + "ms");
                    //Light sensor
                    var lightOdr = inputStream.ReadByte();
                    // Any nonzero byte maps to L800Ms and zero maps to L100Ms. The first character
                    // of the enum name is dropped when printed.
                    var lightOdrToUse = lightOdr != 0 ? LightSensorOdr.L800Ms : LightSensorOdr.L100Ms;
                    outPutFileContent.AppendLine("Light ODR: " + lightOdrToUse.ToString().Substring(1));
                    //temperature Sensor
                    var tempOdr = inputStream.ReadByte();
                    outPutFileContent.AppendLine("Temperature refresh rate: " + tempOdr + " seconds");
                    Debug.Log("CSV file ODR are Jms:Accel" + accelOdr + "Magnet" + magnetoOdr + "Light" + lightOdr + "Temp" + tempOdr);
                    //Append data read
                    var bytesParsed = 0;
                    outPutFileContent.AppendLine("Sensor type,Time Stamp,Accel Data Length,Data");
                    // Zeroed here rather than in the constructor, so each call on the same
                    // instance counts only its own file.
                    AccelDataCount = 0;
                    MagnetoDataCount = 0;
                    LightDataCount = 0;
                    TemperatureDataCount = 0;
                    // Each pass consumes one record. The loop stops at the end of the data or on
                    // an unknown sensor type.
                    while (inputStream.BaseStream.Position != inputStream.BaseStream.Length)
                    {

                        var sensorTypeByte = inputStream.ReadByte();
                        // The low nibble selects the sensor. The full byte is still passed on,
                        // because its high nibble holds the lowest four bits of the timestamp.
                        var sensorType = (byte)(sensorTypeByte & 0x0F);


                        // Only 1, 2, 4 and 8 are defined. A type byte of 0x23 gives type 3, which
                        // stops parsing before the stream is finished, so no file is written.
                        if (!Enum.IsDefined(typeof(SensorType), sensorType))
                        {
                            //Data is not received correctly, quit parsing  
                            outPutFileContent.AppendLine("Unknown sensor type " + sensorType);
                            break;
                        }
                        switch ((SensorType)sensorType)
                        {
                            case SensorType.Accelerometer_FIFO:
                                AccelDataCount++;
                                // These four bytes hold two whole timestamp bytes, then a split
                                // byte, then the high byte of the sample count. The split byte's
                                // low nibble ends the timestamp and its high nibble begins the
                                // count.
                                var accelerometerTimeStampAndLengthData = inputStream.ReadBytes(4);
                                var accelerometerTimeStamp = GetTimeStamp(sensorTypeByte, accelerometerTimeStampAndLengthData[0],
                                    accelerometerTimeStampAndLengthData[1], accelerometerTimeStampAndLengthData[2]);
                                // This is a count of 2-byte samples, not of bytes, so 19 samples
                                // consume 38 more bytes.
                                bytesParsed = GetAccelLength(accelerometerTimeStampAndLengthData[2], accelerometerTimeStampAndLengthData[3]);
                                var sensorData = "Accelerometer, " + accelerometerTimeStamp + "," + bytesParsed;
                                for (int i = 0; i < bytesParsed; i++)
                                {
                                    var data = inputStream.ReadBytes(2);
                                    // Samples are written as raw Int16 values with no scaling.
                                    sensorData = sensorData + "," + BitConverter.ToInt16(data, 0);
                                }
                                outPutFileContent.AppendLine(sensorData);

                                break;
                            case SensorType.Magnetometer:
                                MagnetoDataCount++;
                                // A magnetometer record is 3 timestamp bytes followed by three
                                // Int16 axis values.
                                var dataToConvert = inputStream.ReadBytes(9);
                                ParseMagneto(sensorTypeByte, dataToConvert);
                                break;
                            case SensorType.LightSensor:
                                LightDataCount++;
                                // Light and temperature records are 3 timestamp bytes followed by
                                // one UInt16.
                                dataToConvert = inputStream.ReadBytes(5);
                                outPutFileContent.AppendLine("Light," + ParseLightData(sensorTypeByte, dataToConvert));
                                break;
                            case SensorType.Temperature:
                                TemperatureDataCount++;
                                dataToConvert = inputStream.ReadBytes(5);
                                outPutFileContent.AppendLine("Temperature," + ParseTemperatureData(sensorTypeByte, dataToConvert));
                                break;
                        }
                    }
                    // True only when every byte was consumed. A truncated record makes ReadBytes
                    // return fewer bytes, and the next index or BitConverter call throws into the
                    // outer catch instead.
                    if (inputStream.BaseStream.Position == inputStream.BaseStream.Length)
                    {
                        outPutFileContent.AppendLine("Total accelerometer packet count: " + AccelDataCount + 
                            "\nTotal magnetometer packet count: " + MagnetoDataCount + 
                            "\nTotal light sensor packet count: " + LightDataCount + 
                            "\nTotal temperature sensor packet count: " + TemperatureDataCount +
                            "\n-----------------------------End of report-----------------------------------");
                        try
                        {
                            // File.WriteAllText replaces any existing file with the same name.
                            File.WriteAllText(outPutFileNameToUse + ".csv", outPutFileContent.ToString());
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("File write error : " + ex.Message);
                            return FileConversionStatus.Error;
                        }
                        return FileConversionStatus.Success;
                    }
                }
            }

            // Reached when parsing stopped on an unknown sensor type. The partial report is
            // discarded.
            return FileConversionStatus.Error;
        }
        catch (Exception exp)
        {
            Debug.Log("Error while converting file:" + exp.Message);
            return FileConversionStatus.Error;

        }
    }

    ///<Summary>
    /// Parse the collected Acceleromter data to readable values in .csv format
    ///</Summary>
    private void ParseAccelData(int timeStamp, int dataLength, byte[] dataToParse)
    {
        // Reads dataLength Int16 values at offsets 0, 2, 4 and so on, dividing each by 10 with
        // integer division. For example, 123 becomes 12 and -123 becomes -12.
        var accelString = "Accelerometer, " + timeStamp + "," + dataLength;
        Debug.Log("CSV generation accel:" + timeStamp + "," + dataLength);
        for (int index = 0; index < dataLength; index++)
        {
            accelString = accelString + "," + BitConverter.ToInt16(dataToParse, index * 2)/10;
            Debug.Log("Index in Accel :" + index + "Acceldata:" + accelString);
        }
        outPutFileContent.AppendLine(accelString);
    }

    ///<Summary>
    /// Parse the collected Magnetometer data to readable values in .csv format
    ///</Summary>
    private void ParseMagneto(byte sensorTypeByte, byte[] dataToParse)
    {
        var timeStamp = GetTimeStamp(sensorTypeByte, dataToParse[0], dataToParse[1], dataToParse[2]);
        // The empty second column leaves the data-length column blank. Each axis is divided by 16
        // with integer division, which truncates toward zero, so -40 becomes -2.
        outPutFileContent.AppendLine("Magnetometer," + timeStamp + ",," + BitConverter.ToInt16(dataToParse, 3)/16 + "," + BitConverter.ToInt16(dataToParse, 5)/16 + "," + BitConverter.ToInt16(dataToParse, 7)/16);
    }

    ///<Summary>
    /// Parse the collected Light Sensor data to readable values in .csv format
    ///</Summary>
    private string ParseLightData(byte sensorTypeByte, byte[] dataToParse)
    {
        var timeStamp = GetTimeStamp(sensorTypeByte, dataToParse[0], dataToParse[1], dataToParse[2]);
        var raw = BitConverter.ToUInt16(dataToParse, 3);
        // The high byte is the exponent and the low byte is the mantissa. For example, raw 0x0210
        // gives exponent 2 and mantissa 16, so lux = 16 × 0.045 × 4 = 2.88.
        var exponent = raw / 0x100;
        var mantissa = raw - (exponent * 0x100);
        var lux = mantissa * 0.045 * Math.Pow(2, exponent);
        Debug.Log("Calculation lux:" + raw + " " + exponent + " " + mantissa + " " + lux);
        return timeStamp + ",," + lux;
    }

    ///<Summary>
    /// Parse the collected Temperature sensor data to readable values in .csv format
    ///</Summary>
    private string ParseTemperatureData(byte sensorTypeByte, byte[] dataToParse)
    {
        var timeStamp = GetTimeStamp(sensorTypeByte, dataToParse[0], dataToParse[1], dataToParse[2]);
        // Each raw unit is 0.0078, so 3200 becomes 24.96. The value is read unsigned, so the
        // result is never negative.
        return timeStamp + ",," + 0.0078 * BitConverter.ToUInt16(dataToParse, 3);
    }


    private int GetTimeStamp(byte byte0, byte byte1, byte byte2, byte byte3)
    {
        // Builds a 24-bit value. From lowest to highest, it takes the type byte's high nibble, two
        // whole bytes, and the third byte's low nibble. For example, 0x21, 0x01, 0x00, 0x00 gives
        // (0x0100 | 0x20) >> 4 = 0x12 = 18.
        return (((byte3 & 0x0F) << 24) | (byte2 << 16) | (byte1 << 8) | (byte0 & 0xF0)) >> 4;
    }

    private int GetAccelLength(byte byte0, byte byte1)
    {
        // Builds a 12-bit count from byte0's high nibble (the low bits) and byte1. For example,
        // 0x35 and 0x01 give (0x100 | 0x30) >> 4 = 0x13 = 19.
        return ((byte1 << 8) | (byte0 & 0xF0)) >> 4;
    }

    /// <summary>
    /// Each value is a single bit, and it is matched against the record's low nibble.
    /// </summary>
    private enum SensorType : byte
    {
        Accelerometer_FIFO = 0x01,
        Magnetometer = 0x02,
        LightSensor = 0x04,
        Temperature = 0x08
    }
}
