/*
 * Numbers the sensor readings a chart can show, with None as zero.
 */
using System;

namespace Assets.Presentation.Controllers.Chart
{
    [Flags]
    public enum ChartSensorType
    {
        None = 0,
        Light = 1,
        Temperature = 2,
        Humidity = 3,
        Pressure = 4,
        Magnetometer = 5,
        /// <summary>
        /// The axis members follow on as 7, 8 and 9, and the variances take 10 to 12.
        /// </summary>
        Accelerometer = 6, AccelerometerX, AccelerometerY, AccelerometerZ,
        AccelerometerVarianceX, AccelerometerVarianceY, AccelerometerVarianceZ,
        Gyro = 13, GyroX, GyroY, GyroZ,
        Noise = 17
    }
}
