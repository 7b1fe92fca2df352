// Stand-in for RegiX, the state registers' gateway (SOAP): ExecuteSynchronous answers GetStateOfPlay (Bulstat)
// and GetActualStateV3 (commercial register) from a small register of companies of its own. An EIK it does not
// know gets what such a register gives: a state of play without a subject, and an actual state with no deed.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace StandIns
{
    public class Regix
    {
        private class Company
        {
            public string Name;
            public string[][] Managers, Representatives, Owners;
        }

        private static readonly Dictionary<string, Company> Companies = new Dictionary<string, Company>
        {
            { "131234567", new Company { Name = "ЦЕНТЪР ЗА МЕДИАЦИЯ И ОБУЧЕНИЕ ЕООД", Managers = new[] { new[] { "6501010010", "НИКОЛАЙ ИВАНОВ ДИМИТРОВ" } },
                Representatives = new[] { new[] { "6501010010", "НИКОЛАЙ ИВАНОВ ДИМИТРОВ" } }, Owners = new[] { new[] { "6703030030", "ЕЛЕНА ГЕОРГИЕВА ДИМИТРОВА" } } } },
            { "115987654", new Company { Name = "АКАДЕМИЯ ПО МЕДИАЦИЯ ПЛОВДИВ ООД", Managers = new[] { new[] { "6602020020", "СВЕТЛА ПЕТРОВА ХРИСТОВА" } },
                Representatives = new[] { new[] { "6602020020", "СВЕТЛА ПЕТРОВА ХРИСТОВА" }, new[] { "7104040040", "ИВАН ТОДОРОВ ИВАНОВ" } }, Owners = new[] { new[] { "6602020020", "СВЕТЛА ПЕТРОВА ХРИСТОВА" } } } },
            { "204567891", new Company { Name = "МЕДИАТОРИ БЪЛГАРИЯ АД", Managers = new[] { new[] { "7205050050", "ПЕТЯ КОЛЕВА СТОЯНОВА" } },
                Representatives = new[] { new[] { "7205050050", "ПЕТЯ КОЛЕВА СТОЯНОВА" } }, Owners = new string[0][] } }
        };

        public void Handle(HttpListenerContext context)
        {
            var request = Soap.Operation(context);
            var operation = Soap.Text(request, "Operation") ?? "";
            Company company;
            Companies.TryGetValue(Soap.Text(request, "UIC") ?? "", out company);
            // Only the end of the operation name is checked, so any operation but GetStateOfPlay
            // gets an actual-state answer and HasError is always false, whereas RegiX serves many
            // registers' operations by name.
            var payload = operation.EndsWith("GetStateOfPlay") ? StateOfPlay(company) : ActualState(company);
            Soap.Reply(context, "<ExecuteSynchronousResponse xmlns=\"http://tempuri.org/\"><ExecuteSynchronousResult><Data><Response>" + payload
                + "</Response></Data><HasError>false</HasError></ExecuteSynchronousResult></ExecuteSynchronousResponse>");
        }

        private static string StateOfPlay(Company company)
        {
            const string person = "http://www.bulstat.bg/NaturalPerson";
            var xml = "<StateOfPlay xmlns=\"http://www.bulstat.bg/StateOfPlay\">";
            if (company != null)
            {
                xml += "<Subject><LegalEntitySubject xmlns=\"http://www.bulstat.bg/Subject\"><CyrillicFullName xmlns=\"http://www.bulstat.bg/LegalEntity\">"
                    + Soap.Escape(company.Name) + "</CyrillicFullName></LegalEntitySubject></Subject>"
                    + string.Concat(company.Managers.Select(m => "<Managers><RelatedSubject xmlns=\"http://www.bulstat.bg/SubjectRelManager\"><NaturalPersonSubject xmlns=\"http://www.bulstat.bg/Subject\">"
                        + "<EGN xmlns=\"" + person + "\">" + m[0] + "</EGN><CyrillicName xmlns=\"" + person + "\">" + Soap.Escape(m[1]) + "</CyrillicName></NaturalPersonSubject></RelatedSubject></Managers>"));
            }
            return xml + "</StateOfPlay>";
        }

        private static string ActualState(Company company)
        {
            var xml = "<ActualStateResponseV3 xmlns=\"http://egov.bg/RegiX/AV/TR/ActualStateResponseV3\">";
            if (company == null)
            {
                return xml + "<DataFound>false</DataFound></ActualStateResponseV3>";
            }
            var records = company.Representatives.Select(r => Record("00100", "<Representative><Subject><Indent>" + r[0] + "</Indent><Name>" + Soap.Escape(r[1]) + "</Name></Subject></Representative>"))
                .Concat(company.Owners.Select(o => Record("05500", "<ActualOwner><Person><Indent>" + o[0] + "</Indent><Name>" + Soap.Escape(o[1]) + "</Name></Person></ActualOwner>")))
                .Concat(company.Managers.Select(m => Record("00070", "<Manager><Person><Indent>" + m[0] + "</Indent><Name>" + Soap.Escape(m[1]) + "</Name></Person></Manager>")));
            return xml + "<Deed><CompanyName xmlns=\"http://egov.bg/RegiX/AV/TR/SubdeedsCommon\">" + Soap.Escape(company.Name) + "</CompanyName>"
                + "<Subdeeds xmlns=\"http://egov.bg/RegiX/AV/TR/SubdeedsCommon\"><Subdeed><Records>" + string.Concat(records) + "</Records></Subdeed></Subdeeds></Deed>"
                + "<DataFound>true</DataFound></ActualStateResponseV3>";
        }

        private static string Record(string field, string data)
        {
            return "<Record><RecordData>" + data + "</RecordData><MainField><MainFieldIdent>" + field + "</MainFieldIdent></MainField></Record>";
        }
    }
}
