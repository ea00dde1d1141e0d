using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// One item of an RSS feed.
    /// </summary>
    public class RSSMessage
    {
        public string Title = string.Empty;
        public string Description = string.Empty;
        public string Guid = string.Empty;
        public string Link = string.Empty;
        public DateTime PubDate;
    }
}
