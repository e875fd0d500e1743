// Stand-in server for the hosts that the app calls (geocoding, UV index, find-a-derm search and
// profile, RSS feeds), which cannot be reached here. It listens on 127.0.0.1 as an HTTPS proxy: a
// client that sets HTTPS_PROXY to it asks CONNECT host:443, and the server answers that host itself
// over TLS, with a self-signed certificate for the five hosts that it writes to the file named on
// its command line, for the client's SSL_CERT_FILE. Services.cs holds the answers.
//   dotnet Server.dll PORT CERTIFICATE_FILE
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

var port = int.Parse(args[0]);
var services = new Services(Path.Combine(AppContext.BaseDirectory, "data"));
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
var certificate = CreateCertificate(args[1]);
Console.WriteLine($"Stand-in server listening on 127.0.0.1:{port}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using (client)
    {
        try
        {
            var network = client.GetStream();
            var connect = await ReadHead(network);
            if (connect == null || !connect.StartsWith("CONNECT "))
            {
                await Write(network, "HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n");
                return;
            }
            var host = connect.Split(' ')[1].Split(':')[0];
            await Write(network, "HTTP/1.1 200 Connection Established\r\n\r\n");
            using var tls = new SslStream(network);
            await tls.AuthenticateAsServerAsync(certificate);
            string head;
            while ((head = await ReadHead(tls)) != null)
            {
                var lines = head.Split("\r\n");
                var request = lines[0].Split(' ');
                var length = lines.Skip(1).Select(n => n.Split(':', 2))
                    .Where(n => n[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    .Select(n => int.Parse(n[1])).FirstOrDefault();
                var body = new byte[length];
                await tls.ReadExactlyAsync(body);
                var (status, type, content) = services.Answer(host, request[0], request[1], Encoding.UTF8.GetString(body));
                Console.WriteLine($"{request[0]} https://{host}{request[1]} -> {status}");
                var bytes = Encoding.UTF8.GetBytes(content);
                await Write(tls, $"HTTP/1.1 {status}\r\nContent-Type: {type}; charset=utf-8\r\nContent-Length: {bytes.Length}\r\n\r\n");
                await tls.WriteAsync(bytes);
            }
        }
        catch (Exception e) when (e is IOException || e is AuthenticationException)
        {
            Console.WriteLine($"connection dropped: {e.Message}");
        }
    }
}

static async Task<string> ReadHead(Stream stream)
{
    var head = new StringBuilder();
    var one = new byte[1];
    while (!head.ToString().EndsWith("\r\n\r\n"))
    {
        if (await stream.ReadAsync(one) == 0)
        {
            return null;
        }
        head.Append((char)one[0]);
    }
    return head.ToString(0, head.Length - 4);
}

static Task Write(Stream stream, string text)
{
    return stream.WriteAsync(Encoding.ASCII.GetBytes(text)).AsTask();
}

static X509Certificate2 CreateCertificate(string file)
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=TelleDex stand-in server", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    foreach (var host in Services.Hosts)
    {
        names.AddDnsName(host);
    }
    request.CertificateExtensions.Add(names.Build());
    using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    File.WriteAllText(file, created.ExportCertificatePem());
    return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
}
