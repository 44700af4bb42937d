/*
 * Describes one available chat command; its hash code combines the id, command text and
 * description.
 */
using System;

namespace brataVik.DTO.Hub.Response
{
    public class ChatCommandResponseData
    {
        public Guid CommandId { get; set; }

        public string Command { get; set; }

        public string CommandDescription { get; set; }

        public override int GetHashCode() => HashCode.Combine(CommandId, Command, CommandDescription);
    }
}
