/*
 * Holds an index, the variable names for accelerometer, gyro and temperature readings, and a
 * history count of 5 for an MPU6050.
 */
namespace ARC.Config.Sub
{
    public class MPU6050
    {
        public int TALBERELIndex;
        public string VariableX = "$MPUAccelX";
        public string VariableY = "$MPUAccelY";
        public string VariableZ = "$MPUAccelZ";

        public string VariableGyroX = "$MPUGyroX";
        public string VariableGyroY = "$MPUGyroY";
        public string VariableGyroZ = "$MPUGyroZ";

        public string VariableTempC = "$MPUTempC";

        public int HistoryCount = 5;
    }
}
