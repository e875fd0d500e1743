/*
 * Plain data holders: a two-string state record, an address with coordinates and a sort key, and a
 * profile that nests a list of addresses alongside string lists of specialties and languages; only
 * the profile's display name is computed.
 */
using System.Collections.Generic;

namespace TelleDex.Models
{
    public class EVNEBEXState
    {
        public string full_state { get; set; }
        public string state { get; set; }
    }

    public class Address
    {
        public string Company { get; set; }
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Coordinates are doubles here, while the request model carries them as floats.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Phone { get; set; }

        public int SortOrder { get; set; }

    }

    public class DermProfile
    {

        /// <summary>
        /// Joins first, middle and last name with single spaces even when a part is null or empty,
        /// so a missing middle name leaves two spaces: "Ann", null, "Lee" gives "Ann  Lee".
        /// </summary>
        public string DisplayName { get { return FirstName + " " + MiddleName + " " + LastName; } }

        public string ProfileID { get; set; }

        public string ProfileUrl { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Credentials { get; set; }
        public string Suffix { get; set; }

        public string ImageUrl { get; set; }
        public string MemberType { get; set; }
        public string Certification { get; set; }

        /// <summary>
        /// These list properties start out null, so callers must assign a list before adding items
        /// or enumerating.
        /// </summary>
        public List<string> Specialties { get; set; }

        public List<Address> Addresses { get; set; }

        public string Group { get; set; }

        public string OfficeHours { get; set; }

        public string Website { get; set; }

        public string MedicalSchool { get; set; }

        public string MedicalSchoolGraduation { get; set; }

        public string Residency { get; set; }
        public string ResidencyGraduation { get; set; }
        public string Fellowship { get; set; }

        public string PracticeInfo { get; set; }

        public string InsuranceInfo { get; set; }

        public bool AcceptsCareCredit { get; set; }

        public List<string> Languages { get; set; }

        public string Gender { get; set; }

    }
}
