namespace ARC
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the first character is A-Z or a-z. An empty string is false.
        /// </summary>
        public static bool StartsWithAlphaCharacter(this string s)
        {
            return s.Length > 0 && ((s[0] >= 'A' && s[0] <= 'Z') || (s[0] >= 'a' && s[0] <= 'z'));
        }
    }
}
