namespace TALBEREL.Classes
{
    /// <summary>
    /// The saved settings of an HT16K33 LED matrix animator.
    /// </summary>
    public class HT16K33AnimatorConfig
    {
    }
}
