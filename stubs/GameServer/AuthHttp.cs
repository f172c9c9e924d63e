// Stand-in for the game server's HTTP side services, at the ports that ServerEndPointData derives from the game
// address: simple auth (port - 1: GET /user/ID, /friend/TOKEN; and a dev build's notice service: GET
// /API/GetTermsInfo.aspx gives the URLs of the terms and privacy pages, served there too; /API/GetEndingInfo.aspx the
// notice lists NoticeDialog reads, with one event), guest auth (port + 1: POST /signup gives a new account's token and
// name), the client error report (port + 2: accepts anything) and the patch service (port + 3: PatchHttp.cs). Plain
// HTTP/1.1, one request a connection, JSON answers as SocialAuthManager, SocialPlatformManager, AgreementDialog and
// NoticeDialog read them (and the patch's zips).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class AuthHttp
    {
        // offset: the port's distance from the game port (-1 simple auth, +1 guest auth, +2 error report).
        public static void Serve(TcpClient client, int offset, Logic logic)
        {
            var stream = client.GetStream();
            var head = ReadHead(stream);
            if (head == null)
                return;
            var lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
            var requestLine = lines[0].Split(' ');
            var method = requestLine[0];
            var path = requestLine.Length > 1 ? requestLine[1] : "/";
            int contentLength = 0;
            foreach (var line in lines)
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    int.TryParse(line.Substring(15).Trim(), out contentLength);
            }
            var body = new byte[contentLength];
            for (int read = 0; read < contentLength;)
            {
                int n = stream.Read(body, read, contentLength - read);
                if (n == 0)
                    break;
                read += n;
            }

            var local = (IPEndPoint)client.Client.LocalEndPoint;
            var answer = offset == 3 ? PatchHttp.Route(path, "http://" + local, "127.0.0.1:" + (local.Port - 3)) : Route(offset, method, path, logic, "http://" + local);
            Server.Logger.InfoFormat("HTTP {0} {1} (port {2:+0;-0}) -> {3}", method, path, offset, answer == null ? "404" : "200");
            var content = answer as byte[] ?? Encoding.UTF8.GetBytes(answer == null ? string.Empty : ((JObject)answer).ToString(Newtonsoft.Json.Formatting.None));
            var status = answer == null ? "404 Not Found" : "200 OK";
            var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + (answer is byte[] ? "application/zip" : "application/json") + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        private static JObject Route(int offset, string method, string path, Logic logic, string self)
        {
            if (offset == 1 && method == "POST" && path == "/signup")
            {
                var account = logic.SignUpGuest();
                return new JObject { ["token"] = account.Token, ["name"] = account.Name };
            }
            if (offset == -1 && path.StartsWith("/user/"))
            {
                var account = logic.SimpleAuth(Uri.UnescapeDataString(path.Substring(6)));
                return new JObject { ["token"] = account.Token, ["name"] = account.Name };
            }
            if (offset == -1 && path.StartsWith("/friend/"))
                return new JObject { ["friendList"] = new JArray() };
            if (offset == -1 && path.StartsWith("/API/GetTermsInfo.aspx"))
                return new JObject { ["Terms"] = self + "/terms", ["Privacy"] = self + "/privacy" };
            if (offset == -1 && path.StartsWith("/API/GetEndingInfo.aspx"))
                return new JObject { ["Event"] = new JObject { ["List"] = new JArray(new JObject { ["URL"] = self + "/notice/event", ["Link"] = "" }) }, ["Notice"] = new JObject { ["List"] = new JArray() } };
            if (offset == -1 && (path == "/terms" || path == "/privacy"))
                return new JObject { ["title"] = path.Substring(1) };
            if (offset == 2)
                return new JObject();
            return null;
        }

        private static string ReadHead(NetworkStream stream)
        {
            var head = new MemoryStream();
            var one = new byte[1];
            while (head.Length < 65536)
            {
                if (stream.Read(one, 0, 1) == 0)
                    return null;
                head.WriteByte(one[0]);
                var buffer = head.GetBuffer();
                var length = (int)head.Length;
                if (length >= 4 && buffer[length - 4] == '\r' && buffer[length - 3] == '\n' && buffer[length - 2] == '\r' && buffer[length - 1] == '\n')
                    return Encoding.ASCII.GetString(buffer, 0, length - 4);
            }
            return null;
        }
    }
}
