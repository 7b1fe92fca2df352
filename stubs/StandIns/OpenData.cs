// Stand-in for the open-data portal: accepts the POST of a resource's data and stores it as a file under
// opendata/ in the data folder.
using System.Net;

namespace StandIns
{
    public class OpenData
    {
        public void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Program.Reply(context, 405, "application/json", "{\"success\":false}");
                return;
            }
            Program.Store("opendata", ".json", Program.Body(context.Request));
            Program.Reply(context, 200, "application/json", "{\"success\":true}");
        }
    }
}
