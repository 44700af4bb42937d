/*
 * Case record tied to a referral, with donor and referring organization details and two derived
 * display strings.
 */
using System;

namespace brataVik.DTO.Hub.Response
{
    public class DaldanexCaseData
    {
        public Guid ReferralId { get; set; }

        public string CaseId { get; set; }

        public string DonorId { get; set; }

        public string UnosId { get; set; }

        public string DonorFirstName { get; set; }

        public string DonorLastName { get; set; }

        public string ReferringOrganizationName { get; set; }

        /// <summary>
        /// Joins the first and last name with one space, e.g. "X" and "Y" give "X Y"; a null part
        /// becomes empty, leaving the space.
        /// </summary>
        public string DonorName => DonorFirstName + " " + DonorLastName;

        /// <summary>
        /// Builds one line from case id, donor name and organization, e.g. "C - X Y - O", joined by
        /// " - ".
        /// </summary>
        public string Description => CaseId + " - " + DonorName + " - " + ReferringOrganizationName;

        public override int GetHashCode() => HashCode.Combine(ReferralId, CaseId, DonorId, UnosId, DonorFirstName, DonorLastName, ReferringOrganizationName);
    }
}
