/*
 * Keeps contacts in a generic repository keyed by Id. AddAsync acts as an upsert: it counts rows
 * with the contact's id and updates when any exist, otherwise it inserts. SearchByNameAsync loads
 * every stored contact and filters them in memory. It keeps only those whose id is in the caller's
 * set and whose name fields or user name contain the text.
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
    /// <summary>
    /// Local store of the users met in rooms, one row per user id.
    /// </summary>
    public class ContactService : IContactService
    {
        private readonly IGenericRepository<Contact> _contactRepository;

        public ContactService(IGenericRepository<Contact> contactRepository)
        {
            _contactRepository = EnsureArg.IsNotNull(contactRepository, nameof(contactRepository));
        }

        public async Task<Contact> GetAsync(Guid contactId)
        {
            // An empty id (no logged-in user yet) finds nothing rather than throwing.
            return (await _contactRepository.GetAsync(x => x.Id == contactId)).FirstOrDefault();
        }

        public async Task AddAsync(Contact contact)
        {
            // A null contact throws before the repository is touched.
            EnsureArg.IsNotNull(contact, nameof(contact));

            // A contact already stored is refreshed instead of inserted twice.
            if (await _contactRepository.CountAsync(x => x.Id == contact.Id) > 0)
            {
                await _contactRepository.UpdateAsync(contact);
            }
            else
            {
                await _contactRepository.InsertAsync(contact);
            }
        }

        public async Task UpdateAsync(Contact contact)
        {
            EnsureArg.IsNotNull(contact, nameof(contact));

            await _contactRepository.UpdateAsync(contact);
        }

        public async Task<IEnumerable<Contact>> SearchByNameAsync(string name, IEnumerable<Guid> contactIds)
        {
            EnsureArg.IsNotNullOrWhiteSpace(name, nameof(name));
            EnsureArg.IsNotNull(contactIds, nameof(contactIds));

            // Repeated ids in the caller's list add nothing to the result, since each stored
            // contact is tested once against the set.
            var ids = contactIds.Distinct().ToList();
            var contacts = await _contactRepository.GetAllAsync();

            // The full-name test lets "Ann Lee" match a contact with FirstName "Ann" and LastName
            // "Lee", which neither single field would match. A null part becomes empty in the
            // concatenation.
            return contacts.Where(x => ids.Contains(x.Id) &&
                                       (Matches(x.FirstName, name) || Matches(x.LastName, name) ||
                                        Matches(x.FirstName + " " + x.LastName, name) || Matches(x.UserName, name)))
                .ToList();
        }

        private static bool Matches(string value, string name)
        {
            // Null or empty fields never match, so Contains is never called on null.
            return !string.IsNullOrEmpty(value) && value.Contains(name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
