/*
 * Field-only classes that XmlSerializer fills from WebService replies, plus enums that WebService
 * sends as form fields by member name.
 */
using System;

namespace ARC.valratia_apps
{
    // Data classes of the cloud web service, XML-serialised in the namespace http://tempuri.org/
    // (see WebService).

    public class CountryCls
    {
        public int ID;
        /// <summary>
        /// XmlSerializer keeps field initializers when an element is absent, so a missing string
        /// reads as empty rather than null.
        /// </summary>
        public string CountryName = string.Empty;
    }

    public class EZBuilderCategoryInfo
    {
        public int Id;
        public string Title = string.Empty;
    }

    public class EZBuilderCustomerV3
    {
        public int ID;
        public string Username = string.Empty;
        public int AppCount;
    }

    public class EZBuilderFileInfoV4
    {
        public int Id;
        public string Filename = string.Empty;
        public string Description = string.Empty;
        public string OwnerUsername = string.Empty;
        public DateTime CreatedDateTime;
        public DateTime ModifiedDateTime;
        public int DownloadCnt;
        public long FileSize;
        public bool IsCertified;
        public bool IsMobileOptimized;
        public bool IsPublic;
        public bool IsRevolution;
        /// <summary>
        /// XmlSerializer reads byte[] from base64 text; an absent element leaves the empty array.
        /// </summary>
        public byte[] ThumbImage = new byte[0];
    }

    public class EZBuilderServoProfile
    {
        public int ID;
        public string Title = string.Empty;
        public string Description = string.Empty;
        public DateTime LastModified;
        public byte[] Thumbnail = new byte[0];
    }

    /// <summary>
    /// Sent through Convert.ToString, so the server receives the member name, Modified or
    /// Downloads, not its number.
    /// </summary>
    public enum FileSortTypeEnum
    {
        Modified,
        Downloads
    }

    public enum FileSortDirectionEnum
    {
        Descending
    }
}
