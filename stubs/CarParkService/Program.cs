// Stand-in for the car park's web service (PHP pages), mail server and bay controllers, which cannot be had here.
// Starts the web pages (HTTP 80, HTTPS 443), the mail server (587) and the bay controllers (IP_Address:2081/2082).
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CarParkService;

public static class CarParkServer
{
    /// <summary>Starts everything on the tables in dataFolder; Dispose stops everything and frees the ports.</summary>
    public static IDisposable Start(string dataFolder)
    {
        var db = new DataStore(dataFolder);
        if (!Directory.Exists(db.Folder)) throw new DirectoryNotFoundException(db.Folder);
        var cert = Certificates.Load();
        var config = db.Read("Configuration");
        string ip = config.Rows.Select(r => config.Get(r, "IP_Address")).FirstOrDefault(a => IPAddress.TryParse(a, out _)) ?? "127.0.0.1";

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = db.Folder, Args = Array.Empty<string>() });
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.ListenAnyIP(80);
            k.ListenAnyIP(443, l => l.UseHttps(cert));
            k.Listen(IPAddress.Parse(ip), 2081);
            k.Listen(IPAddress.Parse(ip), 2082);
        });
        var app = builder.Build();
        var pages = new Pages(db);
        app.Run(async ctx =>
        {
            int port = ctx.Connection.LocalPort;
            if (port == 2081 || port == 2082)
            {
                db.Log($"CONTROLLER {ip}:{port} {ctx.Request.Path}");
                await ctx.Response.WriteAsync("OK " + ctx.Request.Path.Value.TrimStart('/'));
            }
            else await pages.Handle(ctx);
        });
        app.StartAsync().GetAwaiter().GetResult();

        var (cts, mail) = MailServer.Start(db, cert);
        if (mail.Wait(200))
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            mail.GetAwaiter().GetResult(); // throws why the mail server stopped (port 587 taken?)
            throw new InvalidOperationException("The mail server stopped at once.");
        }
        return new Handle(() =>
        {
            cts.Cancel();
            try { mail.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        });
    }

    class Handle : IDisposable
    {
        Action stop;
        public Handle(Action stop) { this.stop = stop; }
        public void Dispose() { Interlocked.Exchange(ref stop, null)?.Invoke(); }
    }
}

/// <summary>One self-signed certificate (a trust anchor) for all the car park's host names, kept as PEM files.</summary>
public static class Certificates
{
    static readonly string[] Names = { "api.parking-operator.example", "carpark-users.example", "carpark-server.example",
        "carpark-service.example", "carpark.example", "parking-host.example", "parking-server.example", "server.example",
        "smtp-mail.outlook.com", "localhost" };

    public static string Folder => Environment.GetEnvironmentVariable("VALRODOR_CERT_DIR") is { Length: > 0 } d ? d : "/var/lib/valrodor-standin";
    public static string CrtPath => Path.Combine(Folder, "carpark-standin.crt");
    public static string KeyPath => Path.Combine(Folder, "carpark-standin.key");

    /// <summary>Makes the .crt and .key files unless both exist; returns the .crt path.</summary>
    public static string Ensure()
    {
        if (File.Exists(CrtPath) && File.Exists(KeyPath)) return CrtPath;
        Directory.CreateDirectory(Folder);
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=Car park stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        foreach (var n in Names) san.AddDnsName(n);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        File.WriteAllText(KeyPath, rsa.ExportPkcs8PrivateKeyPem() + "\n");
        if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(KeyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.WriteAllText(CrtPath, cert.ExportCertificatePem() + "\n");
        return CrtPath;
    }

    /// <summary>The certificate with its key, re-exported as PFX so Kestrel and SslStream can use the key on Linux.</summary>
    public static X509Certificate2 Load()
    {
        Ensure();
        using var pem = X509Certificate2.CreateFromPemFile(CrtPath, KeyPath);
        return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pfx), null);
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "--make-cert")
        {
            Console.WriteLine(Certificates.Ensure());
            return 0;
        }
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: CarParkService <data folder> | --make-cert");
            return 2;
        }
        using var server = CarParkServer.Start(args[0]);
        Console.WriteLine($"Car park stand-in serving {Path.GetFullPath(args[0])}");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        stop.Wait();
        return 0;
    }
}
