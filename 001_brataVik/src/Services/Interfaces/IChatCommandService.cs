/*
 * Declares the lookups over the locally kept commands: the full list, a text search, and a single
 * command found by id or by a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The chat commands the hub offers, kept locally.
    /// </summary>
    public interface IChatCommandService
    {
        Task<List<ChatCommand>> GetAllChatCommandsAsync();

        /// <summary>
        /// Search yields ChatCommandSearchResult items, a separate type from ChatCommand.
        /// </summary>
        Task<List<ChatCommandSearchResult>> SearchAsync(string searchQuery);

        Task<ChatCommand> GetCommandByIdAsync(Guid commandId);

        Task<ChatCommand> GetChatCommandAsync(string chatCommand);
    }
}
