// Stand-in for the ministry's internal document registry (REST/JSON): it issues bearer tokens for the
// credentials from the portal's settings, keeps correspondents and incoming documents, gives each document a
// registration number of its own, and answers the country and settlement look-ups from a small register.
// Correspondents and documents are kept as files under the data folder (registry/), so that numbers go on
// from where they stopped and earlier ones are still found after a restart.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;

namespace StandIns
{
    public class InternalRegistry
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        private readonly ConcurrentDictionary<string, DateTime> tokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<int, Dictionary<string, object>> correspondents = new ConcurrentDictionary<int, Dictionary<string, object>>();
        private readonly ConcurrentDictionary<int, Dictionary<string, object>> documents = new ConcurrentDictionary<int, Dictionary<string, object>>();
        private int lastId;
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Program.DataDirectory, "registry")).FullName;

        public InternalRegistry()
        {
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var name = Path.GetFileNameWithoutExtension(file).Split('-');
                var id = int.Parse(name[1]);
                (name[0] == "document" ? documents : correspondents)[id] = (Dictionary<string, object>)json.DeserializeObject(File.ReadAllText(file));
                lastId = Math.Max(lastId, id);
            }
        }

        /// <summary>
        /// Only four countries are listed, so any other code gives an empty result array here,
        /// unlike a full nomenclature of countries.
        /// </summary>
        private static readonly Dictionary<string, object> Countries = new Dictionary<string, object>
        {
            { "BG", new { id = 1, countryId = 1, Name = "България", NameEn = "Bulgaria", code = "BG", IsActive = true, IsEU = true } },
            { "DE", new { id = 2, countryId = 2, Name = "Германия", NameEn = "Germany", code = "DE", IsActive = true, IsEU = true } },
            { "EL", new { id = 3, countryId = 3, Name = "Гърция", NameEn = "Greece", code = "EL", IsActive = true, IsEU = true } },
            { "RO", new { id = 4, countryId = 4, Name = "Румъния", NameEn = "Romania", code = "RO", IsActive = true, IsEU = true } }
        };

        /// <summary>
        /// Only four settlements are listed, keyed by their code, so any other code gives an empty
        /// result array here, unlike a full nomenclature of settlements.
        /// </summary>
        private static readonly Dictionary<string, object> Settlements = new Dictionary<string, object>
        {
            { "68134", new { settlementId = 68134, municipalityId = 46, districtId = 22, code = "68134", name = "София", typeName = "гр." } },
            { "56784", new { settlementId = 56784, municipalityId = 22, districtId = 16, code = "56784", name = "Пловдив", typeName = "гр." } },
            { "00702", new { settlementId = 702, municipalityId = 1, districtId = 16, code = "00702", name = "Асеновград", typeName = "гр." } },
            { "10135", new { settlementId = 10135, municipalityId = 6, districtId = 3, code = "10135", name = "Варна", typeName = "гр." } }
        };

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (path == "/api/token")
            {
                var form = HttpUtility.ParseQueryString(Program.Body(request));
                if (form["username"] != Program.Settings["InternalSystemUsername"] || form["password"] != Program.Settings["InternalSystemPassword"])
                {
                    Program.Reply(context, 400, "application/json", "{\"error\":\"invalid_grant\"}");
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = DateTime.UtcNow.AddHours(1);
                Program.Reply(context, 200, "application/json", json.Serialize(new { access_token = token, token_type = "bearer", expires_in = 3600 }));
                return;
            }
            DateTime expires;
            var bearer = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (!tokens.TryGetValue(bearer, out expires) || expires < DateTime.UtcNow)
            {
                Program.Reply(context, 401, "application/json", "{\"error\":\"invalid_token\"}");
                return;
            }
            var uin = request.QueryString["uin"];
            if (path == "/api/correspondents/check")
            {
                Reply(context, new { result = correspondents.Values.Any(c => (string)c["Uin"] == uin) });
            }
            else if (path == "/api/correspondents" && request.HttpMethod == "POST")
            {
                var correspondent = (Dictionary<string, object>)json.DeserializeObject(Program.Body(request));
                var id = New(correspondents, correspondent);
                Save("correspondent", id, correspondent);
                Reply(context, new { id, message = "Кореспондентът е създаден" });
            }
            else if (path == "/api/correspondents")
            {
                Reply(context, correspondents.Where(c => (string)c.Value["Uin"] == uin)
                    .Select(c => new { correspondentId = c.Key, uin = c.Value["Uin"], name = c.Value["Name"], search = c.Value["Search"], isActive = true }).ToArray());
            }
            else if (path == "/api/docs" && request.HttpMethod == "POST")
            {
                var document = (Dictionary<string, object>)json.DeserializeObject(Program.Body(request));
                var id = New(documents, document);
                document["RegUri"] = "МП-" + (9000 + id) + "-" + DateTime.Now.ToString("dd.MM.yyyy");
                document["RegDate"] = DateTime.Now;
                Save("document", id, document);
                Reply(context, new { createdDocumentIds = new[] { id } });
            }
            else if (path == "/api/docs/byRegUri")
            {
                var found = documents.Where(d => (string)d.Value["RegUri"] == request.QueryString["regUri"]).Select(d => (int?)d.Key).FirstOrDefault();
                Program.Reply(context, 200, "application/json", found == null ? "null" : found.ToString());
            }
            else if (path.StartsWith("/api/docs/"))
            {
                int id;
                Dictionary<string, object> document;
                if (!int.TryParse(path.Substring("/api/docs/".Length), out id) || !documents.TryGetValue(id, out document))
                {
                    Program.Reply(context, 404, "application/json", "null");
                    return;
                }
                Reply(context, new { DocId = id, RootDocId = id, DocSubject = document["Docsubject"], RegUri = document["RegUri"], RegDate = document["RegDate"], IsRegistered = true, IsActive = true });
            }
            else if (path == "/api/nomenclatures/countries")
            {
                Reply(context, new { result = Countries.Where(c => c.Key == request.QueryString["code"]).Select(c => c.Value).ToArray() });
            }
            else if (path == "/api/nomenclatures/settlements")
            {
                Reply(context, new { result = Settlements.Where(c => c.Key == request.QueryString["code"]).Select(c => c.Value).ToArray() });
            }
            else
            {
                Program.Reply(context, 404, "application/json", "{}");
            }
        }

        private int New(ConcurrentDictionary<int, Dictionary<string, object>> store, Dictionary<string, object> item)
        {
            var id = System.Threading.Interlocked.Increment(ref lastId);
            store[id] = item;
            return id;
        }

        private void Save(string kind, int id, Dictionary<string, object> item)
        {
            File.WriteAllText(Path.Combine(folder, kind + "-" + id + ".json"), json.Serialize(item));
        }

        private void Reply(HttpListenerContext context, object answer)
        {
            Program.Reply(context, 200, "application/json", json.Serialize(answer));
        }
    }
}
