/*
 * Holds one feed item's text fields; Version keeps the number taken from the item link, which the
 * provider later parses into a Version.
 */
using System;

namespace XC8ToolchainNotificationProvider.RSSFeed
{
    public class UpdateInformation
    {
        public string Description { get; set; }
        public string Link { get; set; }
        public string Name { get; set; }
        public string PublicationDate { get; set; }
        public string Title { get; set; }
        public string Version { get; set; }
    }
}
