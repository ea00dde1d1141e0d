/*
 * Downloads an RSS feed over HTTP and turns it into RSSMessage objects sorted by publication date.
 * GetRSSMessages fetches the text with getPageAsString and loads it into an XmlDocument. It maps
 * every item element's description or encoded content, guid, link, pubDate and title onto a
 * message, then orders the list ascending or descending by PubDate. GetRSSMessage calls it and
 * picks one story by index, so each call downloads and parses the whole feed again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

using TALBEREL.Classes;

namespace TALBEREL
{
    public class RSS
    {
        public enum SortDirectionEnum
        {
            AscendingDateTime,
            DescendingDateTime
        }

        /// <summary>
        /// Reads the whole response body as text. Any failure during the request or the read is
        /// rethrown as a new Exception whose message holds only the original message text.
        /// </summary>
        private static string getPageAsString(string address)
        {
            try
            {
                // Construct an HTTP web request with the url
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                // Get the response
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Set up stream reader to read response
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        // read it into a string and return
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error fetching http request: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Get a RSS Story
        /// </summary>
        /// <param name="url">Url to the RSS feed</param>
        /// <param name="storyIndex">Index of the story to fetch</param>
        /// <returns></returns>
        public static RSSMessage GetRSSMessage(string url, SortDirectionEnum sortDirection, int storyIndex)
        {
            // The feed is fetched and sorted first, so storyIndex counts in the chosen date order,
            // not in document order.
            RSSMessage[] Messages = GetRSSMessages(url, sortDirection);
            // An index past the end yields the last story: for a feed with three items, index 5
            // returns Messages[2]. A feed with no items makes the index -1, and a negative
            // storyIndex is not clamped, so both of those cases throw.
            if (storyIndex >= Messages.Length)
                return Messages[Messages.Length - 1];
            else
                return Messages[storyIndex];
        }

        /// <summary>
        /// Get a RSS Stories
        /// </summary>
        /// <param name="url">Url to the RSS feed</param>
        /// <returns></returns>
        public static RSSMessage[] GetRSSMessages(string url, SortDirectionEnum sortDirection)
        {
            List<RSSMessage> messages = new List<RSSMessage>();
            IEnumerable<RSSMessage> result;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources that the feed references, such as a DTD,
                // are not fetched while loading.
                xmlDoc.XmlResolver = null;
                string rssFeedText;

                rssFeedText = getPageAsString(url);

                xmlDoc.LoadXml(rssFeedText);

                //Get all the stories
                foreach (XmlNode node in xmlDoc.GetElementsByTagName("item"))
                {
                    RSSMessage message = new RSSMessage();

                    if (node["description"] != null)
                    {
                        message.Description = node["description"].InnerText.Trim();
                    }

                    // Checked after description, so content:encoded wins when an item has both.
                    if (node["content:encoded"] != null)
                    {
                        message.Description = node["content:encoded"].InnerText.Trim();
                    }

                    // Remove HTML
                    message.Description = Functions.StripHTML(message.Description);


                    if (node["guid"] != null)
                    {
                        message.Guid = node["guid"].InnerText.Trim();
                    }

                    if (node["link"] != null)
                    {
                        message.Link = node["link"].InnerText.Trim();
                    }

                    try
                    {
                        // A missing pubDate makes node["pubDate"] null, and the empty catch
                        // swallows that exception along with any parse failure, leaving PubDate
                        // unset. Upper-casing lets a lowercase edt match the Replace, which swaps
                        // that zone name for the text -4 before Convert.ToDateTime parses it.
                        string pubDate = node["pubDate"].InnerText.ToUpper();
                        pubDate = pubDate.Replace("EDT", "-4");
                        message.PubDate = Convert.ToDateTime(pubDate);
                    }
                    catch { }

                    if (node["title"] != null)
                    {
                        message.Title = node["title"].InnerText.Trim();
                    }

                    // Remove html
                    message.Title = Functions.StripHTML(message.Title);


                    messages.Add(message);
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure, including those from getPageAsString, and uses ToString so
                // the inner stack trace ends up in the message text.
                throw new Exception(string.Format("RSS Error fetching feed: {0}", ex.ToString()));
            }

            // LINQ orderby is a stable sort, so items with equal PubDate, including those left
            // unset, keep their feed order.
            if (sortDirection == SortDirectionEnum.AscendingDateTime)
            {
                result = from m in messages
                         orderby m.PubDate ascending
                         select m;
            }
            else
            {
                result = from m in messages
                         orderby m.PubDate descending
                         select m;
            }

            // ToArray runs the deferred query here, after the messages list is complete.
            return result.ToArray();
        }
    }
}
