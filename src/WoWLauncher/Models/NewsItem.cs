/*
 * One feed entry built by RssUtility: title, plain-text description, publish date and link, with
 * the strings defaulting to empty.
 */
using System;

namespace WoWLauncher.Models;

public class NewsItem
{
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime PublishDate { get; set; }
    public string Link { get; set; } = string.Empty;
}
