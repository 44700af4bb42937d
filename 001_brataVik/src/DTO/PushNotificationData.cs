/*
 * Contents of a push notification: the action, target identifier, chat room id, and the room's and
 * the total unread message counts.
 */
using System;

using Newtonsoft.Json;

using brataVik.Models;

namespace brataVik.DTO
{
    public class PushNotificationData
    {
        public PushNotificationAction ActionType { get; set; }

        public string TargetIdentifier { get; set; }

        public Guid ChatRoomId { get; set; }

        public int ChatRoomUnreadMessageCount { get; set; }

        public int TotalUnreadMessageCount { get; set; }
    }
}
