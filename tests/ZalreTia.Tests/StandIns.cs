using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ZalreTia.Tests;

/// <summary>
/// The server stand-in on a free loopback port, with a certificate for 127.0.0.1 that this process
/// (its user trust store) and the hosts it starts (SSL_CERT_FILE) trust; and the host stand-in run on
/// typed commands.
/// </summary>
public sealed class StandIns : IDisposable
{
    private readonly Process _server;
    private string _registered;
    private int _devices;

    public StandIns()
    {
        Folder = Directory.CreateTempSubdirectory("zalretia-standins-").FullName;
        var cert = Path.Combine(Folder, "cert");
        Directory.CreateDirectory(cert);
        Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {cert}/key.pem -out {cert}/cert.pem -days 2 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
        Run("openssl", $"pkcs12 -export -in {cert}/cert.pem -inkey {cert}/key.pem -out {cert}/cert.pfx -passout pass:");
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(X509Certificate2.CreateFromPem(File.ReadAllText($"{cert}/cert.pem")));
        }

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = Path.Combine(RepositoryRoot, "stubs", "Server", "bin", Configuration, "net10.0", "ZalreTia.Server.dll");
        _server = Process.Start(new ProcessStartInfo("dotnet", $"{server} --urls https://127.0.0.1:{Port} --data {Folder}/server --cert {cert}/cert.pfx") { RedirectStandardOutput = true });
        SpinWait.SpinUntil(() => { try { using var c = new TcpClient("127.0.0.1", Port); return true; } catch (SocketException) { return false; } }, 30000);
    }

    public string Folder { get; }
    public int Port { get; }
    public string ServerUrlTemplate => $"https://127.0.0.1:{Port}/jobsite-{{}}/api/";

    /// <summary>
    /// A new copy of a device that registered with the seed's site code, chose the HEX jobsite,
    /// accepted the privacy policy and downloaded its data, as a person does through the host.
    /// </summary>
    public string Registered()
    {
        lock (this)
        {
            if (_registered == null)
            {
                var screen = Host("registered",
                    "tap RegisterButton", "type RegisterIdEntry hex", "type RegisterPasswordEntry hex-2024", "tap RegisterButton",
                    "tap \"HEX jobsite > Choose\"", "tap DownloadButton", "tap AcceptButton", "back");
                Assert.Contains("#LemListButton", screen);
                _registered = Path.Combine(Folder, "registered");
            }
        }
        var copy = "device-" + Interlocked.Increment(ref _devices);
        CopyFolder(_registered, Path.Combine(Folder, copy));
        return copy;
    }

    /// <summary>Runs the host on the data folder with the commands, one a line, and returns what it printed.</summary>
    public string Host(string data, params string[] commands) => Host(data, 10, commands);

    /// <summary>The same, with the seconds the host waits for the app to settle before it prints.</summary>
    public string Host(string data, int timeout, params string[] commands)
    {
        var host = new ProcessStartInfo("dotnet", $"{Path.Combine(AppContext.BaseDirectory, "ZalreTia.Host.dll")} --data {Path.Combine(Folder, data)} --timeout {timeout}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["SSL_CERT_FILE"] = Path.Combine(Folder, "cert", "cert.pem"), ["ZALRETIA_SERVER_URL_TEMPLATE"] = ServerUrlTemplate }
        };
        using var process = Process.Start(host);
        var output = process.StandardOutput.ReadToEndAsync();
        foreach (var command in commands)
            process.StandardInput.WriteLine(command);
        process.StandardInput.Close();
        process.WaitForExit(180000);
        return output.Result;
    }

    public void Dispose()
    {
        _server.Kill();
        _server.Dispose();
    }

    private static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

    private static string RepositoryRoot
    {
        get
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "ZalreTia.sln")))
                folder = folder.Parent;
            return folder.FullName;
        }
    }

    private static void CopyFolder(string from, string to)
    {
        foreach (var folder in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(folder.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }

    private static void Run(string file, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true });
        process.WaitForExit();
    }
}
