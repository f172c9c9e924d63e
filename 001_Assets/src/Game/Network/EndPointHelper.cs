// Game server addresses as written in the server lists: "host:port", "[ipv6]:port", or a host alone (port 0).
using System.Linq;
using System.Net;
using System.Net.Sockets;

public static class EndPointHelper
{
    public class AddressPort
    {
        public string Address;
        public int Port;
    }

    /// <summary>
    /// Returns null for empty input, an unclosed bracket, text after the bracket other than a
    /// colon, an empty host, or a port that is not a number in 0–65535. Examples: "[::1]:80" gives
    /// ::1 and 80, and "host:8080" gives host and 8080. A bare "::1" has several colons, so it is
    /// taken whole as the host with port 0.
    /// </summary>
    public static AddressPort ParseEndPoint(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;

        text = text.Trim();
        string host = text;
        string port = null;
        if (text.StartsWith("["))
        {
            int close = text.IndexOf(']');
            if (close < 0)
                return null;
            host = text.Substring(1, close - 1);
            if (close + 1 < text.Length)
            {
                if (text[close + 1] != ':')
                    return null;
                // The port text may be empty here, as in "[::1]:", and int.TryParse rejects it.
                port = text.Substring(close + 2);
            }
        }
        else if (text.IndexOf(':') >= 0 && text.IndexOf(':') == text.LastIndexOf(':'))
        {
            int colon = text.IndexOf(':');
            host = text.Substring(0, colon);
            port = text.Substring(colon + 1);
        }

        int portNumber = 0;
        if (host.Length == 0 || (port != null && (!int.TryParse(port, out portNumber) || portNumber < 0 || portNumber > 65535)))
            return null;
        return new AddressPort { Address = host, Port = portNumber };
    }

    /// <summary>
    /// Literal addresses skip DNS. Otherwise it returns the first resolved address of the requested
    /// family, or else the first of any family; First throws if the name resolves to no addresses.
    /// </summary>
    public static IPAddress GetAddress(string host, AddressFamily family)
    {
        IPAddress address;
        if (IPAddress.TryParse(host, out address))
            return address;

        var addresses = Dns.GetHostAddresses(host);
        return addresses.FirstOrDefault(a => a.AddressFamily == family) ?? addresses.First();
    }
}
