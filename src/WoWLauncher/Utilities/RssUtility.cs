/*
 * Downloads a news feed and turns at most its first five entries into NewsItem objects. RSS 2.0
 * item elements are tried first, and Atom entry elements are read only when there are none.
 * Descriptions are stripped of HTML and shortened, and missing or unparseable dates become the
 * current time. Any fetch or parse failure returns a single placeholder item instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using WoWLauncher.Models;

namespace WoWLauncher.Utilities;

public static class RssUtility
{
    private const string DefaultFeedUrl = "https://cdn.launcher.example/feed.xml";
    private const int MaxItems = 5;

    /// <summary>
    /// Uses DefaultFeedUrl when feedUrl is null. A well-formed feed with neither item nor entry
    /// elements yields an empty list.
    /// </summary>
    public static async Task<List<NewsItem>> FetchNewsAsync(string? feedUrl = null)
    {
        var items = new List<NewsItem>();
        var url = feedUrl ?? DefaultFeedUrl;

        try
        {
            // Each call creates and disposes its own HttpClient. A request exceeding the 10-second
            // timeout throws and ends in the placeholder path.
            using var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(10);
            
            var response = await httpClient.GetStringAsync(url);
            var doc = XDocument.Parse(response);
            
            // Try RSS 2.0 format first
            var rssItems = doc.Descendants("item");
            // RSS items are matched by unqualified name only, while Atom entries sit in the Atom
            // namespace and need atomNs to be found.
            if (!rssItems.Any())
            {
                // Try Atom format
                XNamespace atomNs = "http://www.w3.org/2005/Atom";
                rssItems = doc.Descendants(atomNs + "entry");
                
                foreach (var item in rssItems.Take(MaxItems))
                {
                    // For Atom entries, summary is preferred over content and updated over
                    // published, and the link comes from the first link element's href attribute.
                    items.Add(new NewsItem
                    {
                        Title = item.Element(atomNs + "title")?.Value ?? "Untitled",
                        Description = StripHtml(item.Element(atomNs + "summary")?.Value ?? item.Element(atomNs + "content")?.Value ?? ""),
                        PublishDate = ParseDate(item.Element(atomNs + "updated")?.Value ?? item.Element(atomNs + "published")?.Value),
                        Link = item.Element(atomNs + "link")?.Attribute("href")?.Value ?? ""
                    });
                }
            }
            else
            {
                // RSS 2.0 format
                foreach (var item in rssItems.Take(MaxItems))
                {
                    items.Add(new NewsItem
                    {
                        Title = item.Element("title")?.Value ?? "Untitled",
                        Description = StripHtml(item.Element("description")?.Value ?? ""),
                        PublishDate = ParseDate(item.Element("pubDate")?.Value),
                        Link = item.Element("link")?.Value ?? ""
                    });
                }
            }
        }
        catch (Exception)
        {
            // Network, timeout and XML parse errors all end here, giving an item dated now with an
            // empty Link.
            items.Add(new NewsItem
            {
                Title = "Unable to load news",
                Description = "Please check your internet connection.",
                PublishDate = DateTime.Now
            });
        }

        return items;
    }

    /// <summary>
    /// Returns the parsed date, or DateTime.Now when the string is null, empty or rejected by
    /// DateTime.TryParse under the current culture.
    /// </summary>
    private static DateTime ParseDate(string? dateString)
    {
        if (string.IsNullOrEmpty(dateString))
            return DateTime.Now;

        if (DateTime.TryParse(dateString, out var date))
            return date;

        return DateTime.Now;
    }

    /// <summary>
    /// Replaces each tag with a space, decodes entities, collapses whitespace runs and trims. For
    /// example, "&lt;p&gt;A &amp;amp; B&lt;/p&gt;" becomes "A &amp; B". Because tags are removed
    /// before decoding, "&amp;lt;b&amp;gt;" survives as the literal text "&lt;b&gt;". Results
    /// longer than 200 characters are cut to 197 plus "...", exactly 200.
    /// </summary>
    private static string StripHtml(string html)
    {
        if (string.IsNullOrEmpty(html))
            return string.Empty;

        // Remove HTML tags
        var text = Regex.Replace(html, "<[^>]+>", " ");
        
        // Decode HTML entities
        text = WebUtility.HtmlDecode(text);
        
        // Clean up whitespace
        text = Regex.Replace(text, @"\s+", " ").Trim();
        
        // Truncate long descriptions
        if (text.Length > 200)
            text = text.Substring(0, 197) + "...";
            
        return text;
    }
}
