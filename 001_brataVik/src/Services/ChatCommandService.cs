/*
 * Keeps a local repository copy of the chat command list in step with the hub and answers lookups
 * and searches from that copy. Each fetch compares a hash of the server list with the hash of the
 * last list written, which is held per service instance. The table is rewritten only when the two
 * differ. Search, lookup by id and lookup by typed command read the repository alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using EnsureThat;
using brataVik.DTO.Hub.Response;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace brataVik.Services;

public class ChatCommandService : IChatCommandService
{
    private readonly ILogger _logger;
    private readonly IGenericRepository<ChatCommand> _chatCommandRepository;
    private readonly IHubApiService _hubApiService;
    /// <summary>
    /// Starts at 0, so the first successful fetch of a list whose hash isn't 0 rewrites the table
    /// even if it already holds the same commands.
    /// </summary>
    private int _commandsHashCode;

    public ChatCommandService(IGenericRepository<ChatCommand> chatCommandRepository, IHubApiService hubApiService)
    {
        _chatCommandRepository = EnsureArg.IsNotNull(chatCommandRepository, nameof(chatCommandRepository));
        _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
        _logger = LoggingHelper.Log();
    }

    public async Task<List<ChatCommand>> GetAllChatCommandsAsync()
    {
        // Read before the hub call, so a failed call, missing data or an unchanged hash all return
        // this local list.
        var commands = await _chatCommandRepository.GetAllAsync();
        var apiResponse = await _hubApiService.GetChatCommands();
        if (apiResponse.Success)
        {
            List<ChatCommandResponseData> responseData = apiResponse.Data?.Commands?.ToList();
            if (responseData == null) return commands;
            var hashCode = responseData.GetEnumerableHashCode();
            if (hashCode != _commandsHashCode)
            {
                // The table is emptied and refilled as a whole, with the server's CommandId kept
                // as the local Id, then read back so the caller gets the stored rows.
                await _chatCommandRepository.RemoveAllAsync();
                var newCommands = responseData.Select(x => new ChatCommand
                {
                    Id = x.CommandId,
                    Command = x.Command,
                    Description = x.CommandDescription
                });
                await _chatCommandRepository.InsertRangeAsync(newCommands);
                // Kept only once the table holds the new list, so a failed rewrite is retried.
                _commandsHashCode = hashCode;
                return await _chatCommandRepository.GetAllAsync();
            }
        }
        else
        {
            _logger.LogWarning("Failed to get daldaNex commands from server due to error " + apiResponse.Errors.FirstOrDefault());
        }

        return commands;
    }

    public async Task<List<ChatCommandSearchResult>> SearchAsync(string searchQuery)
    {
        // A null or empty query returns null, not an empty list.
        if (string.IsNullOrEmpty(searchQuery)) return null;

        var commands = await _chatCommandRepository.GetAllAsync();

        // Matches the query anywhere in the command or the description, ignoring case, but results
        // show and sort by DisplayName; for the query "he", a command "help" matches.
        var searchResults = commands.Where(x => x.Command.Contains(searchQuery, StringComparison.OrdinalIgnoreCase)
                                            || x.Description.Contains(searchQuery, StringComparison.OrdinalIgnoreCase))
                                    .Select(command => new ChatCommandSearchResult
                                    {
                                        CommandId = command.Id,
                                        Description = command.DisplayName,
                                    })
                                    .OrderBy(x => x.Description)
                                    .ToList();

        return searchResults;
    }

    public async Task<ChatCommand> GetCommandByIdAsync(Guid commandId)
    {
        return await _chatCommandRepository.GetByIdAsync(commandId);
    }

    public async Task<ChatCommand> GetChatCommandAsync(string chatCommand)
    {
        // Text without a leading '/' is not treated as a command and gives null.
        if (!chatCommand.StartsWith('/'))
        {
            return null;
        }

        // TrimStart drops every leading slash, so "//Help" looks up "help"; both sides are
        // lowercased, and the first match or null is returned.
        var trimmedCommand = chatCommand.TrimStart('/');
        return (await _chatCommandRepository.GetAsync(x => x.Command.ToLower() == trimmedCommand.ToLower())).FirstOrDefault();
    }
}
