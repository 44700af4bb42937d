/*
 * Declares create, read, update, remove and text search for locally stored AssociatedCase rows,
 * with lookups by the row's own id or by a referral id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local store of cases linked to chats.
    /// </summary>
    public interface IAssociatedCaseService
    {
        Task<List<AssociatedCase>> GetAllAsync();

        Task<AssociatedCase> GetAsync(Guid associatedCaseId);

        /// <summary>
        /// Matches the referral id that ChatRoomService.GetAllByAssociatedCaseId compares against
        /// rooms.
        /// </summary>
        Task<AssociatedCase> GetByReferralIdAsync(Guid referralId);

        Task AddAsync(AssociatedCase associatedCase);

        Task UpdateAsync(AssociatedCase associatedCase);

        Task RemoveAsync(AssociatedCase associatedCase);

        Task<List<AssociatedCase>> SearchAsync(string searchQuery);
    }
}
