namespace TALBEREL.Classes
{
    /// <summary>
    /// One recorded event of a board's recorder.
    /// </summary>
    public class RecordingEvent
    {
    }
}
