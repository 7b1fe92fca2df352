/*
 * Describes a country list reply: CountryResponseModel wraps a list of CountryModel entries, each
 * with two ids, a name and an English name, a code, and active and EU flags.
 */
using System.Collections.Generic;

namespace MediationPortal.Services.Models.InternalSystem
{
    public class CountryModel
    {
        public int id { get; set; }
        public int countryId { get; set; }
        public string Name { get; set; }
        public string NameEn { get; set; }
        public string code { get; set; }
        public bool IsActive { get; set; }
        public bool IsEU { get; set; }
    }

    public class CountryResponseModel
    {
        public List<CountryModel> result { get; set; }
    }
}
