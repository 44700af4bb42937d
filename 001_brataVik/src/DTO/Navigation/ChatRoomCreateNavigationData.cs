/*
 * Navigation payload for creating a chat room: linked case, chosen contacts and invitees.
 */
using System.Collections.Generic;
using System;

using Newtonsoft.Json;

using brataVik.Models;
using brataVik.DTO.Hub.Response;

namespace brataVik.DTO.Navigation
{
    public class ChatRoomCreateNavigationData : IAppNavigationData
    {
        public DaldanexCaseData AssociatedCase { get; set; }

        public List<Contact> Contacts { get; set; }

        public List<string> Invitees { get; set; }

        /// <summary>
        /// Title and CreatedBy are left out of JSON serialization, unlike the other three
        /// properties.
        /// </summary>
        [JsonIgnore]
        public string Title { get; set; }

        [JsonIgnore]
        public Guid CreatedBy { get; set; }
    }
}
