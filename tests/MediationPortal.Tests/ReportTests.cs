using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class ReportTests
    {
        private readonly SiteFixture site;

        public ReportTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// This is a sliding-window byte search. If part is one byte longer than bytes, the range
        /// is empty and the result is false. If part is longer still, the count is negative and
        /// Enumerable.Range throws.
        /// </summary>
        private static bool Contains(byte[] bytes, byte[] part)
        {
            return Enumerable.Range(0, bytes.Length - part.Length + 1).Any(i => bytes.Skip(i).Take(part.Length).SequenceEqual(part));
        }

        [Fact]
        public void ReportRunsWithItsFiltersAndExportsTheSameRows()
        {
            var client = site.SignIn("Ива Стоянова Маринова", "reports@mediation.local", "7607070072");
            var page = client.GetStringAsync("Reports/Reporting/Index/1").Result;
            // The district id is looked up by its name, so the filter uses whatever id the seed
            // assigned.
            var districts = JArray.Parse(client.GetStringAsync("Reports/Reporting/GetDropdownFilterValues?RepDefFilterToRepFilterId=2").Result);
            var plovdiv = (string)districts.Single(d => (string)d["Value"] == "Пловдив")["Id"];
            var filters = WebUtility.UrlEncode("[{\"FilterParameterName\":\"Status\",\"FilterValue\":\"28dcc564-7fdb-47c5-95fa-fd0e692e462f\"},{\"FilterParameterName\":\"District\",\"FilterValue\":\"" + plovdiv + "\"}]");
            var data = JObject.Parse(client.GetStringAsync("Reports/Reporting/Filter?ReportDefinitionID=1&FiltersData=" + filters).Result);
            // The export gets the same filter string, so it must hold the same rows as the JSON
            // result.
            var excel = client.GetByteArrayAsync("Reports/Reporting/ExportReportToExcel?ReportDefinitionID=1&FiltersData=" + filters).Result;

            Assert.Contains("<h1>Медиатори по статус и област</h1>", page);
            Assert.Contains("name=\"p_district\"", page);
            Assert.Equal(new[] { "Рег. номер", "Медиатор", "Статус", "Област" }, data["ReportHeaders"].Select(h => (string)h));
            Assert.Equal("Десислава Иванова Колева", (string)((JArray)data["ReportRows"]).Single()[1]);
            // Names are searched as UTF-16LE bytes (Encoding.Unicode), so the export is expected
            // to store text in that form.
            Assert.True(Contains(excel, Encoding.Unicode.GetBytes("Десислава Иванова Колева")));
            // A mediator outside the filters must not appear in the export.
            Assert.False(Contains(excel, Encoding.Unicode.GetBytes("Антон Георгиев Василев")));
        }

        [Fact]
        public void UserWithoutTheReportRoleIsSentToTheErrorPage()
        {
            var client = site.SignIn("Георги Петров Стоянов", "employee@mediation.local", "7102020023");

            Assert.Equal("/Home/Error", client.GetAsync("Reports/Reporting/Index/1").Result.Headers.Location.OriginalString);
        }
    }
}
