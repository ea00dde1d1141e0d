/*
 * MPU9150 settings: an index, a flag to hide a calibration message, and variable names for
 * compass, pitch, roll, accelerometer, gyro and temperature readings.
 */
namespace ARC.Config.Sub
{
    public class MPU9150
    {
        public int TALBERELIndex;
        public bool HideCalibrationMessage;
        /// <summary>
        /// These default compass names are the same ones HMC5883 uses.
        /// </summary>
        public string VariableCompassX = "$CompassX";
        public string VariableCompassY = "$CompassY";
        public string VariableCompassZ = "$CompassZ";
        public string VariableCompassHeading = "$CompassHeading";

        public string VariablePitch = "$Pitch";
        public string VariableRoll = "$Roll";

        public string VariableAccelX = "$AccelX";
        public string VariableAccelY = "$AccelY";
        public string VariableAccelZ = "$AccelZ";

        public string VariableGyroX = "$GyroX";
        public string VariableGyroY = "$GyroY";
        public string VariableGyroZ = "$GyroZ";

        public string VariableTempC = "$TempC";

        /// <summary>
        /// Defaults are a history count of 5 and rounding to the nearest 45.
        /// </summary>
        public int HistoryCount = 5;
        public int RoundToNearest = 45;
    }
}
