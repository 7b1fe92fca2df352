/*
 * Checks that place lookups narrow each level by the key of the level above: districts, then the
 * municipalities of one district, then the settlements of one municipality.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class MetaDataTests
    {
        private readonly SiteFixture site;

        public MetaDataTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Parses the reply envelope, requires its Type to be 1, and returns ResultData as an
        /// array.
        /// </summary>
        private JArray Get(string url)
        {
            var result = JObject.Parse(site.Client.GetStringAsync(url).Result);
            Assert.Equal(1, (int)result["Type"]);
            return (JArray)result["ResultData"];
        }

        [Fact]
        public void PlacesAreFilteredByTheLevelAbove()
        {
            var plovdiv = Get("api/MetaData/GetDistricts").Single(d => (string)d["Value"] == "Пловдив")["Key"];
            var municipalities = Get("api/MetaData/GetMunicipalities?districtGUID=" + plovdiv);
            var asenovgrad = municipalities.Single(m => (string)m["Value"] == "общ. Асеновград")["Key"];

            // The list must match these seeded municipalities exactly, in this order.
            Assert.Equal(new[] { "общ. Асеновград", "общ. Пловдив" }, municipalities.Select(m => (string)m["Value"]));
            Assert.Equal(new[] { "гр. Асеновград" }, Get("api/MetaData/GetSettlements?municipalityGUID=" + asenovgrad).Select(s => (string)s["Value"]));
        }
    }
}
