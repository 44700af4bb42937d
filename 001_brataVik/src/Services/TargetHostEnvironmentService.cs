/*
 * Keeps the local list of hosts, which AddAllAsync replaces as a whole, and looks hosts up by
 * identifier. The current host's identifier comes from a JSON copy of that host kept in secure
 * storage. Logo paths are resolved in order from a downloaded file, an embedded resource for the
 * host, and a default embedded logo. Unread counts are summed over the stored chat rooms, and a
 * host's own count is written back through the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Newtonsoft.Json;

namespace brataVik.Services
{
    /// <summary>
    /// The hosts the user may reach, stored locally at login; the current host is the one kept in
    /// secure storage under "target_host".
    /// </summary>
    public class TargetHostEnvironmentService : ITargetHostEnvironmentService
    {
        private const string DefaultLogoName = "iTransplantApp";
        /// <summary>
        /// This is the prefix that marks a returned logo path as an embedded resource name rather
        /// than a file path.
        /// </summary>
        private const string ResourceScheme = "resource://";

        private readonly IGenericRepository<TargetHostEnvironment> _targetHostEnvironmentRepository;
        private readonly IGenericRepository<ChatRoom> _chatRoomRepository;
        private readonly ISecureStorageService _secureStorageService;

        public TargetHostEnvironmentService(
            IGenericRepository<TargetHostEnvironment> targetHostEnvironmentRepository,
            IGenericRepository<ChatRoom> chatRoomRepository,
            ISecureStorageService secureStorageService)
        {
            _targetHostEnvironmentRepository = EnsureArg.IsNotNull(targetHostEnvironmentRepository, nameof(targetHostEnvironmentRepository));
            _chatRoomRepository = EnsureArg.IsNotNull(chatRoomRepository, nameof(chatRoomRepository));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
        }

        public async Task AddAllAsync(IEnumerable<TargetHostEnvironment> targetHostEnvironments)
        {
            // A null list throws before anything is removed, so the stored hosts survive; an empty
            // list leaves no hosts stored.
            EnsureArg.IsNotNull(targetHostEnvironments, nameof(targetHostEnvironments));

            // Each login brings the full list of hosts, so hosts no longer granted are dropped.
            await _targetHostEnvironmentRepository.RemoveAllAsync();
            await _targetHostEnvironmentRepository.InsertRangeAsync(targetHostEnvironments);
        }

        public async Task<IEnumerable<TargetHostEnvironment>> GetAllAsync()
        {
            return await _targetHostEnvironmentRepository.GetAllAsync();
        }

        public async Task<int> GetCount()
        {
            return await _targetHostEnvironmentRepository.CountAllAsync();
        }

        public async Task<string> GetCurrentTargetHostIdentifierAsync()
        {
            var targetHostAsJson = await _secureStorageService.Get(AppConstants.SecureStorage.TargetHost);
            if (string.IsNullOrEmpty(targetHostAsJson))
            {
                return null;
            }

            // Only TargetIdentifier is read from the stored host; JSON that deserializes to null
            // also yields null through the null-conditional.
            return JsonConvert.DeserializeObject<TargetHostEnvironment>(targetHostAsJson)?.TargetIdentifier;
        }

        public async Task<TargetHostEnvironment> GetTargetHostEnvironmentByIdentifierAsync(string targetIdentifier)
        {
            // A null or empty identifier returns null without querying the repository.
            if (string.IsNullOrEmpty(targetIdentifier))
            {
                return null;
            }

            // If several stored hosts share an identifier, the first one the repository returns is
            // used.
            return (await _targetHostEnvironmentRepository.GetAsync(x => x.TargetIdentifier == targetIdentifier)).FirstOrDefault();
        }

        public string GetHostLogoPath(TargetHostEnvironment targetHostEnvironment)
        {
            EnsureArg.IsNotNull(targetHostEnvironment, nameof(targetHostEnvironment));

            // A logo downloaded at login wins over the one shipped with the app, and the app's own
            // logo stands in for a host that has neither.
            var hostLogoFileName = targetHostEnvironment.HostId + AppConstants.EmbeddedResourceLogoFileExtension;
            var downloadedLogoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), hostLogoFileName);
            if (File.Exists(downloadedLogoPath))
            {
                return downloadedLogoPath;
            }

            // The resource name is the logo path constant, a dot and the file name, checked
            // against the resources of the assembly that holds this class.
            var hostLogoResource = $"{AppConstants.EmbeddedResourceLogoFilePath}.{hostLogoFileName}";
            var resourceNames = typeof(TargetHostEnvironmentService).GetTypeInfo().Assembly.GetManifestResourceNames();
            if (resourceNames.Contains(hostLogoResource))
            {
                return ResourceScheme + hostLogoResource;
            }

            // The default path is returned without checking that the resource exists.
            return $"{ResourceScheme}{AppConstants.EmbeddedResourceLogoFilePath}.{DefaultLogoName}{AppConstants.EmbeddedResourceLogoFileExtension}";
        }

        public async Task<int> CountUnreadMessages(string targetIdentifier)
        {
            var chatRooms = await _chatRoomRepository.GetAsync(x => x.TargetIdentifier == targetIdentifier);

            // No matching rooms sum to 0, so an unknown identifier gives 0; for example, rooms
            // with 2 and 3 unread give 5.
            return chatRooms.Sum(x => x.UnreadMessageCount);
        }

        public async Task<int> CountAllUnreadMessages()
        {
            var chatRooms = await _chatRoomRepository.GetAllAsync();

            // This counts rooms of every host, not only the current one.
            return chatRooms.Sum(x => x.UnreadMessageCount);
        }

        public async Task<TargetHostEnvironment> UpdateUnreadMessageCountAsync(string targetIdentifier, int count)
        {
            var targetHostEnvironment = await GetTargetHostEnvironmentByIdentifierAsync(targetIdentifier);
            if (targetHostEnvironment == null)
            {
                return null;
            }

            // The count is stored exactly as passed, not derived from the room counts above.
            targetHostEnvironment.UnreadMessageCount = count;
            await _targetHostEnvironmentRepository.UpdateAsync(targetHostEnvironment);

            return targetHostEnvironment;
        }
    }
}
