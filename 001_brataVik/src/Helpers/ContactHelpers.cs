using EnsureThat;
using brataVik.DTO.Hub.Response;
using brataVik.Models;
using System.Collections.Generic;
using System.Linq;

namespace brataVik.Helpers
{
    /// <summary>
    /// Contact related helpers.
    /// </summary>
    public static class ContactHelpers
    {
        /// <summary>
        /// Get participants list for a message thread - i.e "A, B, C".
        /// </summary>
        /// <param name="contacts">The contacts to get participants for.</param>
        /// <returns>The participants list.</returns>
        public static string GetCommaSeparatedChatParticipants(IEnumerable<Contact> contacts)
        {
            // Aggregate with no seed throws on an empty sequence, so at least one contact is
            // required. Three contacts give "A, B, C" and one gives just that name.
            return contacts.Select(GetChatParticipant).Aggregate((x, y) => x + ", " + y);
        }

        /// <summary>
        /// Get chat participant display name - contact full name, or username if user has not yet logged in / registered with the host.
        /// </summary>
        /// <param name="contact">The contact to get participant name for.</param>
        /// <returns>Contact display name.</returns>
        public static string GetChatParticipant(Contact contact)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            // A contact with neither first nor last name has not been filled in from registered
            // user data yet, so the username stands in for the name.
            if (!IsRegisteredUser(contact))
            {
                // contact has not yet been updated with registered user info (i.e. user has not yet logged in to see this chat).
                return contact.UserName;
            }

            // we have the name, return it.
            return GetContactName(contact, false);
        }

        /// <summary>
        /// Get contact full name including title.
        /// </summary>
        /// <param name="contact">The contact to get name for.</param>
        /// <returns>Contact full name.</returns>
        public static string GetContactFullNameWithTitle(Contact contact)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            return GetContactName(contact, true);
        }

        /// <summary>
        /// Get contact full name without title (first/last name only).
        /// </summary>
        /// <param name="contact">The contact to get name for.</param>
        /// <returns>Contact full name.</returns>
        public static string GetContactFullName(Contact contact)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            return GetContactName(contact, false);
        }

        /// <summary>
        /// Gets Contact Name with or without title.
        /// </summary>
        /// <param name="contact">The contact to get name for.</param>
        /// <param name="includeTitle">Whether to include title.</param>
        /// <returns>The contact full name.</returns>
        private static string GetContactName(Contact contact, bool includeTitle)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            // When both name parts are empty the username is returned, so a name is never blank.
            // The title is then ignored even when it is set.
            if (string.IsNullOrEmpty(contact.FirstName) && string.IsNullOrEmpty(contact.LastName))
            {
                return contact.UserName;
            }

            // One missing part still leaves the separating space, so a first name of "Ann" and no
            // last name gives "Ann " and not "Ann".
            return includeTitle && !string.IsNullOrEmpty(contact.Title) ? $"{contact.FirstName} {contact.LastName}, {contact.Title}" : $"{contact.FirstName} {contact.LastName}";
        }

        /// <summary>
        /// Is registered user determined.
        /// </summary>
        /// <param name="contact">The contact to check.</param>
        /// <returns>Value indicating whether contact is a registered user.</returns>
        private static bool IsRegisteredUser(Contact contact)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            // One non-empty name part is enough for the contact to count as registered.
            return !string.IsNullOrEmpty(contact.FirstName) || !string.IsNullOrEmpty(contact.LastName);
        }

        /// <summary>
        /// Gets full name with email.
        /// </summary>
        /// <param name="contact">The contact to get name with email for.</param>
        /// <returns>Name with email for the given contact.</returns>
        public static string GetContactFullNameWithEmail(Contact contact)
        {
            Ensure.That(contact, nameof(contact)).IsNotNull();

            // Null parts join as empty, so a contact with no names gives " ". The whitespace check
            // below catches that case and falls back to the username alone.
            var name = string.Join(" ", new[] { contact.FirstName, contact.LastName });
            var nameTitle = string.IsNullOrEmpty(contact.Title) ? name : string.Join(", ", name, contact.Title);

            return string.IsNullOrWhiteSpace(nameTitle) ? contact.UserName : string.Join(" - ", nameTitle, contact.UserName);
        }

        /// <summary>
        /// Gets a contact for the given user.
        /// </summary>
        /// <param name="user">User to get contact data for.</param>
        /// <returns>The contact.</returns>
        public static Contact GetContact(UserData user)
        {
            Ensure.That(user, nameof(user)).IsNotNull();

            return new Contact()
            {
                Id = user.UserId,
                FirstName = user.FirstName,
                LastName = user.LastName,
                UserName = user.EmailAddress
            };
        }
    }
}
