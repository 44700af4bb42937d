/*
 * Immutable record of one link inside a label's text: the text, the link target, a start position
 * and the link type, all fixed by the constructor.
 */
using System;
using Newtonsoft.Json;

using brataVik.Enum;

namespace brataVik.DTO
{
    public class LinkableLabelData
    {
        public LinkableLabelData(string text, string link, int start, LinkType type)
        {
            Text = text;
            Link = link;
            Start = start;
            Type = type;
        }

        public string Text { get; }

        public string Link { get; }

        public int Start { get; }

        public LinkType Type { get; }
    }
}
