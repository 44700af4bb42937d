using Ensure = EnsureThat.Ensure;

using EnsureThat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace brataVik.Helpers
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// Splits the content string into segments based on searchText. The searchText will be included in the output as separate string, so the return represents strings and their bool value, is that search term, or not.
        /// </summary>
        /// <param name="source">Source string to scan and split.</param>
        /// <param name="searchText">Search string to split source by.</param>
        /// <returns>List of segments, item1 is the string, item2 is whether its a search text or not.</returns>
        public static List<(string, bool)> SplitSearchText(string source, string searchText)
        {
            // Empty or blank input gives one unmatched segment holding the source as it was, which
            // may be null.
            if (string.IsNullOrWhiteSpace(searchText) || string.IsNullOrWhiteSpace(source))
            {
                return new List<(string, bool)>() { (source, false) };
            }

            var regex = new Regex(Regex.Escape(searchText), RegexOptions.IgnoreCase);
            // The capture group makes Regex.Split keep each match as its own item. For example
            // "abcABd" split on "ab" gives "", "ab", "c", "AB", "d", and the empty strings stay in
            // the list.
            return Regex.Split(source, "(" + Regex.Escape(searchText) + ")", RegexOptions.IgnoreCase)
                .Select(item => (item, regex.IsMatch(item))).ToList();
        }

        /// <summary>
        /// Determines whether the given email address is a valid address.
        /// </summary>
        /// <param name="email">Address to validate.</param>
        /// <returns>Whether or not the address is valid.</returns>
        public static bool IsValidEmailAddress(this string email)
        {
            // The pattern is not anchored, so a match anywhere in the string counts as valid. A
            // null email makes IsMatch throw.
            Regex regex = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.Compiled | RegexOptions.ECMAScript | RegexOptions.IgnoreCase);
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Computes the file hash.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="isEmbeddedResource">if set to <c>true</c> [is embedded resource].</param>
        /// <returns>The file hash.</returns>
        public static string ComputeFileHash(string fileName, bool isEmbeddedResource = true)
        {
            Ensure.That(fileName, nameof(fileName)).IsNotNullOrEmpty();
            var hashedFileContent = string.Empty;
            var assembly = typeof(App).GetTypeInfo().Assembly;
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                using (var strm = isEmbeddedResource ? assembly.GetManifestResourceStream(fileName) : File.OpenRead(fileName))
                {
                    // GetManifestResourceStream returns null for an unknown resource name, which
                    // yields an empty hash here. A missing disk file throws from File.OpenRead
                    // instead.
                    if (strm == null)
                    {
                        return string.Empty;
                    }
                    // The hash is 32 lowercase hex digits with the dashes from BitConverter
                    // removed.
                    hashedFileContent = BitConverter.ToString(md5.ComputeHash(strm)).Replace("-", string.Empty).ToLower();
                    strm.Close();
                }
            }
            return hashedFileContent;
        }
    }
}
