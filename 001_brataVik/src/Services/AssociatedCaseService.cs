/*
 * Reads and writes AssociatedCase records through a generic repository. Each method checks its
 * argument with EnsureThat and then passes the work to the repository. Lookup by referral id keeps
 * only the first match. Search loads every record and filters them in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Models;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    public class AssociatedCaseService : IAssociatedCaseService
    {
        private readonly IGenericRepository<AssociatedCase> _associatedCaseRepository;

        public AssociatedCaseService(IGenericRepository<AssociatedCase> associatedCaseRepository)
        {
            _associatedCaseRepository = EnsureArg.IsNotNull(associatedCaseRepository, nameof(associatedCaseRepository));
        }

        public async Task<List<AssociatedCase>> GetAllAsync()
        {
            return await _associatedCaseRepository.GetAllAsync();
        }
        
        public async Task<AssociatedCase> GetAsync(Guid associatedCaseId)
        {
            // Check parameter
            Ensure.That(associatedCaseId, nameof(associatedCaseId)).IsNotDefault();

            return await _associatedCaseRepository.GetByIdAsync(associatedCaseId);
        }

        public async Task<AssociatedCase> GetByReferralIdAsync(Guid referralId)
        {
            // Check parameter
            Ensure.That(referralId, nameof(referralId)).IsNotDefault();

            // The repository returns every match, and FirstOrDefault keeps the first in the order
            // returned, or null when none match.
            var result = await _associatedCaseRepository.GetAsync(x => x.ReferralId == referralId);

            return result.FirstOrDefault();
        }

        public async Task AddAsync(AssociatedCase associatedCase)
        {
            // Check parameter
            Ensure.That(associatedCase, nameof(associatedCase)).IsNotNull();

            await _associatedCaseRepository.InsertAsync(associatedCase);
        }

        public async Task UpdateAsync(AssociatedCase associatedCase)
        {
            // Check parameter
            Ensure.That(associatedCase, nameof(associatedCase)).IsNotNull();

            await _associatedCaseRepository.UpdateAsync(associatedCase);
        }
        
        public async Task RemoveAsync(AssociatedCase associatedCase)
        {
            // Check parameter
            Ensure.That(associatedCase, nameof(associatedCase)).IsNotNull();

            await _associatedCaseRepository.RemoveAsync(associatedCase);
        }
        
        public async Task<List<AssociatedCase>> SearchAsync(string searchQuery)
        {
            // Check parameter
            Ensure.That(searchQuery).IsNotNullOrWhiteSpace();

            // Search all associated cases
            var allAssociatedCases = await _associatedCaseRepository.GetAllAsync();
            // A record matches when its CaseId, DonorId or UnosId contains the query, ignoring
            // case. For example, the query "ab1" matches a CaseId of "XAB12". Null or empty fields
            // are skipped, and every record is loaded before filtering.
            var result = allAssociatedCases.Where(x =>
                    (!String.IsNullOrEmpty(x.CaseId) && x.CaseId.Contains(searchQuery, StringComparison.OrdinalIgnoreCase))
                    || (!String.IsNullOrEmpty(x.DonorId) && x.DonorId.Contains(searchQuery, StringComparison.OrdinalIgnoreCase))
                    || (!String.IsNullOrEmpty(x.UnosId) && x.UnosId.Contains(searchQuery, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            // When nothing matches, the result is an empty list, not null.
            return result;
        }
    }
}
