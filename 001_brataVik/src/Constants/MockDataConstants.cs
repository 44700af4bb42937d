/*
 * Builds in-memory sample data once per process: a set of case records and a set of contacts, each
 * entry made by one of two private factory helpers, plus a case-insensitive prefix test usable as
 * a string extension. The two sets are static fields, so their initializers run in textual order,
 * cases before contacts, as part of type initialization and before either field is first read. If
 * a helper or a Guid parse threw there, the type would fail to initialize and every later access
 * would throw. No filtering or lookup over the sets is done here; StartWithIgnoreCase is the only
 * matching logic.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using brataVik.DTO.Hub.Response;
using brataVik.Models;

namespace brataVik.Constants
{
    /// <summary>
    /// Must stay static and non-generic because it declares StartWithIgnoreCase as an extension
    /// method, which C# permits only in such classes. Its sets are plain public fields, not
    /// readonly, so any code may assign a different set to either field, not just add or remove
    /// entries.
    /// </summary>
    public static class MockDataConstants
    {
        /// <summary>
        /// Fills only the four fields shown; every other DaldanexCaseData member keeps its default
        /// value.
        /// </summary>
        private static DaldanexCaseData CreateDaldanexCase(Guid referralId, string caseId, string donorName, string referringOrganization)
        {
            // An object initializer: the parameterless constructor runs first, then the four
            // setters in the order written. donorName is stored whole in DonorFirstName; nothing
            // splits it, so a two-word value stays in that one member. Each call returns a fresh
            // instance, so identical arguments still give separate objects.
            return new DaldanexCaseData
            {
                ReferralId = referralId,
                CaseId = caseId,
                DonorFirstName = donorName,
                ReferringOrganizationName = referringOrganization
            };
        }

        /// <summary>
        /// Sets Id, first name, last name, user name and title only; every other Contact member keeps
        /// its default value.
        /// </summary>
        private static Contact CreateContact(Guid id, string firstname, string lastname, string username, string title = null )
        {
            // title defaults to null, so a call that omits it leaves Title null, not empty. Ids
            // are used exactly as passed; nothing here checks that two contacts get different
            // Guids, and each call returns a new object even for identical arguments.
            return new Contact()
            {
                Id = id,
                FirstName = firstname,
                LastName = lastname,
                UserName = username,
                Title = title
            };
        }

        /// <summary>
        /// The this modifier makes it callable as text.StartWithIgnoreCase(query).
        /// OrdinalIgnoreCase compares character codes while ignoring case and applies no culture
        /// rules. For example, text "Transplant" with query "TRANS" gives true and query "plant"
        /// gives false, since only the start of the text is tested.
        /// </summary>
        public static bool StartWithIgnoreCase(this string str, string searchQuery)
        {
            // Edge cases follow from string.StartsWith: an empty searchQuery returns true for any
            // string, and a null searchQuery throws ArgumentNullException. A null str throws
            // NullReferenceException because an instance method is called on it. No trimming is
            // done, so leading spaces on either side count as characters to match.
            return str.StartsWith(searchQuery, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This is a public, mutable static field, so adding or removing entries changes what every
        /// caller sees for the rest of the process. HashSet gives no enumeration order, so the
        /// order written here is not a display order. Each CreateDaldanexCase call makes a new instance,
        /// so whether two entries collapse into one depends on DaldanexCaseData's equality, not on a
        /// matching ReferralId or CaseId. The set holds 41 entries, more than
        /// AppConstants.MaxSearchResultCaseCount (20).
        /// </summary>
        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Need this method callable from xaml")] 
        public static HashSet<DaldanexCaseData> MockCases = new HashSet<DaldanexCaseData> {
            CreateDaldanexCase(new Guid("EC1FCDE1-7BE3-4FDD-860F-8AE9FCBEB7EA"), "20-01-0001", "Martha Wayne", "Mercy General" ),
            CreateDaldanexCase(new Guid("4E872F52-2294-41A4-8C7A-BB518A69063C"), "20-01-0002", "Nora Allen", "Adv. Health North"),
            CreateDaldanexCase(new Guid("941D3CB5-614B-4E95-81F9-6A765851B580"), "20-01-0003", "Bruce Banner", "Adv. Health North"),
            CreateDaldanexCase(new Guid("BC2D8474-3E6E-4B2F-B7CB-543268EBADE4"), "20-01-0004", "Steve Roger", "Adv. Health North"),
            CreateDaldanexCase(new Guid("8FEE572E-04BF-4A05-951A-E1FEBC88CA96"), "20-01-0005", "Bill Foster", "Adv. Health North"),
            CreateDaldanexCase(new Guid("D295F977-DDAB-419B-9DED-1CB95280079B"), "20-01-0006", "Felicia Hardy", "Mercy General"),
            CreateDaldanexCase(new Guid("E5BAE370-1432-4B40-B37F-F10598FFB654"), "20-01-0007", "Alice Phillips", "United Medical Center"),
            CreateDaldanexCase(new Guid("D7A76739-B545-4BAB-AD85-FD9CFA804D43"), "20-01-0008", "Melissa Murphy", "Mercy General"),
            CreateDaldanexCase(new Guid("F6FA5DCD-ACFF-49D8-8963-B1DF4029C70D"), "20-01-0009", "Chris Johnson", "Adv. Health North"),
            CreateDaldanexCase(new Guid("4139E9B8-A26B-4D4B-AC02-53C4BDBF3CC1"), "20-01-0010", "Cynthia Edwards", "Mercy General"),
            CreateDaldanexCase(new Guid("025A4CBD-2BA0-46D0-A623-4219FDCD95E9"), "20-01-0011", "Jean Cooper", "United Medical Center"),
            CreateDaldanexCase(new Guid("F7964CC5-9FFE-45DB-BC35-0FF86521E2DC"), "20-01-0012", "Nancy Carter", "Adv. Health North"),
            CreateDaldanexCase(new Guid("4970D91F-287F-48FD-8775-66C30E1B8DDA"), "20-01-0013", "Howard Brooks", "Mercy General"),
            CreateDaldanexCase(new Guid("3F68F542-8094-4A9C-93D5-F8905650A498"), "20-01-0014", "Wayne Bennett", "Adv. Health North"),
            CreateDaldanexCase(new Guid("BFD6A9CE-0F5E-405F-9EFF-577A5E289326"), "20-01-0015", "Rachel Thompson", "Mercy General"),
            CreateDaldanexCase(new Guid("98600081-4233-45D5-83B1-021174FA6DDF"), "20-01-0016", "Emily Wright", "United Medical Center"),
            CreateDaldanexCase(new Guid("7EE575AE-2C89-46F5-8E00-AF5BEAF4114E"), "20-01-0017", "Todd Foster", "Adv. Health North"),
            CreateDaldanexCase(new Guid("572795B3-0651-40C0-B3D4-C09BEF2D0A8D"), "20-01-0018", "Dennis Washington", "Mercy General"),
            CreateDaldanexCase(new Guid("6C637633-3BC3-48A7-831F-BA6A5C2F078E"), "20-01-0019", "Martha King", "Mercy General"),
            CreateDaldanexCase(new Guid("C1A80C57-6763-4190-AC94-426824179C93"), "20-01-0020", "Paula Adams", "Adv. Health North"),
            CreateDaldanexCase(new Guid("8CD1423F-FEF7-491F-AF08-F7FE4F522D21"), "20-01-0021", "Cheryl Flores", "Mercy General"),
            CreateDaldanexCase(new Guid("557AD9B4-C510-4256-B32C-F3F7601C4454"), "20-01-0022", "Ruby Perez", "United Medical Center"),
            CreateDaldanexCase(new Guid("95AC184A-03D5-443F-95D5-BA01A6425EC6"), "20-01-0023", "Philip Sanchez", "Adv. Health North"),
            CreateDaldanexCase(new Guid("BE159A02-FEDF-49AF-B6F0-6F27689EACEF"), "20-01-0024", "Mary Stewart", "Mercy General"),
            CreateDaldanexCase(new Guid("6FFC87CF-4031-42DA-881F-87FF942E23B2"), "20-01-0025", "Rose Williams", "United Medical Center"),
            CreateDaldanexCase(new Guid("07112419-FDFA-4B19-9132-1F35CEDBE79A"), "20-01-0026", "Joshua Clark", "Adv. Health North"),
            CreateDaldanexCase(new Guid("CC961B63-065D-4740-8138-27A01156314E"), "20-01-0027", "Amy Kelly", "Mercy General"),
            CreateDaldanexCase(new Guid("D80707C4-470B-43CB-949B-58FF833AC0D4"), "20-01-0028", "Joe Lewis", "Adv. Health North"),
            CreateDaldanexCase(new Guid("61CA7732-FFA4-4C50-AC99-54AB84B31E29"), "20-01-0029", "Carlos Butler", "Mercy General"),
            CreateDaldanexCase(new Guid("8104EF9E-996C-44AC-AF1B-F41612D3D155"), "20-01-0030", "Anna Power", "United Medical Center"),
            CreateDaldanexCase(new Guid("C1A80C57-6763-4190-AC94-426824179C93"), "20-01-0030", "Tammy Howard", "Adv. Health North"),
            CreateDaldanexCase(new Guid("8CD1423F-FEF7-491F-AF08-F7FE4F522D21"), "20-01-0031", "Katherine Bryant", "Mercy General"),
            CreateDaldanexCase(new Guid("557AD9B4-C510-4256-B32C-F3F7601C4454"), "20-01-0032", "Scott Long", "United Medical Center"),
            CreateDaldanexCase(new Guid("95AC184A-03D5-443F-95D5-BA01A6425EC6"), "20-01-0033", "Billy Jackson", "Adv. Health North"),
            CreateDaldanexCase(new Guid("BE159A02-FEDF-49AF-B6F0-6F27689EACEF"), "20-01-0034", "Raymond Anderson", "Mercy General"),
            CreateDaldanexCase(new Guid("6FFC87CF-4031-42DA-881F-87FF942E23B2"), "20-01-0035", "Lillian Barnes", "United Medical Center"),
            CreateDaldanexCase(new Guid("07112419-FDFA-4B19-9132-1F35CEDBE79A"), "20-01-0036", "Ashley Young", "Adv. Health North"),
            CreateDaldanexCase(new Guid("CC961B63-065D-4740-8138-27A01156314E"), "20-01-0037", "Sharon Wood", "Mercy General"),
            CreateDaldanexCase(new Guid("D80707C4-470B-43CB-949B-58FF833AC0D4"), "20-01-0038", "Earl Morris", "Adv. Health North"),
            CreateDaldanexCase(new Guid("61CA7732-FFA4-4C50-AC99-54AB84B31E29"), "20-01-0039", "Barbara Reed", "Mercy General"),
            CreateDaldanexCase(new Guid("8104EF9E-996C-44AC-AF1B-F41612D3D155"), "20-01-0040", "Patrick Wilson", "United Medical Center")
        };

        /// <summary>
        /// Like MockCases, this is a public mutable static set whose enumeration order is not
        /// defined by the text below. It is initialized after MockCases because static field
        /// initializers run in declaration order. Each CreateContact call yields a new instance, so
        /// two entries merge only if Contact's own equality treats them as equal; under reference
        /// equality all 19 stay. Every entry passes a title, so none relies on the helper's null
        /// default.
        /// </summary>
        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Need this method callable from xaml")]
        public static HashSet<Contact> MockContacts = new HashSet<Contact>
        {
        CreateContact(new Guid("2CB6C801-DF72-4722-ADF4-37AFBEE03C26"), "Katelyn", " Valdivia", "kvaldivia@opo.example", "RN"),
        CreateContact(new Guid("A1C1767F-D153-455C-AE28-EB112E626B02"), "Nicole", "Chaparro", "nchaparro@opo.example", "MD"),
        CreateContact(new Guid("90BB0887-25B9-43D1-BAB8-64169590B63A"), "Jazmin", "Vest", "jvest@opo.example","CBT"),
        CreateContact(new Guid("0675DBA0-B6FE-44C7-A725-C64B4F4279A6"), "Ulysses", "Carley", "ucarley@opo.example","MD"),
        CreateContact(new Guid("6307CA6B-8838-4F1B-9878-F393B0B89BAE"), "Kirstie", "Callejas", "kcallejas@opo.example","RN"),
        CreateContact(new Guid("9C28DCD9-3078-49E9-A986-589B87EFFD28"), "Hiroko", "Ault", "hault@opo.example","MD"),
        CreateContact(new Guid("CAB2F78F-7B3E-490E-A52C-B154703E7ACB"), "Sherilyn", "Wooley", "swooley@opo.example","RN"),
        CreateContact(new Guid("8DBE9D31-EA79-4BD9-8814-AB6AE3CE40F4"), "Alycia", "Hymer", "ahymer@opo.example","RN"),
        CreateContact(new Guid("981B7C1C-9E63-48DA-9429-2FDE6496E072"), "Talia", "Debnam", "tdebnam@opo.example","MD"),
        CreateContact(new Guid("68762E82-134F-483A-830C-8136C16C1E62"), "Ross", "Smithers", "rsmithers@opo.example","CBT"),
        CreateContact(new Guid("B54D073E-0617-400C-BB47-0166FE3F3083"), "Lavonia", "Espiritu", "lespiritu@opo.example","RN"),
        CreateContact(new Guid("E126A0BB-513C-4770-B5F9-6089947BD172"), "Ronald", "Madrid", "rmadrid@opo.example","MD"),
        CreateContact(new Guid("E9AC37F6-639C-47CA-B397-DB82B21DEF2B"), "Roselia", "Moree", "rmoree@opo.example","MD"),
        CreateContact(new Guid("B9B0D4A0-1EF0-4A9E-9D9A-ACB1A12A244E"), "Elias", "Bridgett", "ebridgett@opo.example","RN"),
        CreateContact(new Guid("6F2FA3C8-FF92-4BB4-93BE-ED48BB579C65"), "Janie", "Riehl", "jriehl@opo.example","MD"),
        CreateContact(new Guid("63F64FE5-8F2D-4DEA-A31C-80D28345422B"), "Carolynn", "Haddox", "chaddox@opo.example","RN"),
        CreateContact(new Guid("E2201833-9FFF-496B-8F3A-6E84B210AF27"), "Raisa", "Joyal", "rjoyal@opo.example","RN"),
        CreateContact(new Guid("2E22866D-4C65-47C6-A8C3-97B73CFDF939"), "Elwood", "Sasse", "esasse@opo.example","CBT"),
        CreateContact(new Guid("78BEEFCE-73ED-4F70-AB69-97F067C3BCB7"), "Maryanne", "Ginther", "mginther@opo.example","RN")
        };  
    }
}
