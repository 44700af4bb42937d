using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    public interface IUserHubService
    {
        /// <summary>
        /// Polls the hub for the members of the current host's rooms until the token is cancelled.
        /// </summary>
        Task RefreshUsers(CancellationToken cancellationToken);

        /// <summary>
        /// Fetches only the users that have no local contact yet.
        /// </summary>
        Task GetUsersIfNotExistInLocal(IEnumerable<Guid> userIds);

        /// <summary>
        /// Fetches the members of one room from the given host; false when the hub call fails.
        /// </summary>
        Task<bool> GetUsersForChatRoom(string targetIdentifier, Guid chatRoomId);
    }
}
