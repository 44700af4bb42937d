using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    public interface IContactService
    {
        /// <summary>
        /// Null when no contact with this id is stored.
        /// </summary>
        Task<Contact> GetAsync(Guid contactId);

        Task AddAsync(Contact contact);

        Task UpdateAsync(Contact contact);

        /// <summary>
        /// Contacts among the given ids whose first name, last name, full name or user name
        /// contains the text, ignoring case.
        /// </summary>
        Task<IEnumerable<Contact>> SearchByNameAsync(string name, IEnumerable<Guid> contactIds);
    }
}
