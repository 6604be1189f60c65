// Stand-in for the car park's web service (PHP pages), mail server and bay controllers, which cannot be had here.
// The mail server the app sends through (smtp-mail.outlook.com:587, STARTTLS): any login is accepted, every mail goes to the outbox.
using System.Buffers;
using System.Security.Cryptography.X509Certificates;
using MimeKit;
using SmtpServer;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace CarParkService;

public class MailServer
{
    class OutboxStore : MessageStore
    {
        readonly DataStore db;
        public OutboxStore(DataStore db) { this.db = db; }

        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            using var stream = new MemoryStream(buffer.ToArray());
            var message = await MimeMessage.LoadAsync(stream, cancellationToken);
            string to = string.Join(",", transaction.To.Select(m => m.AsAddress()));
            db.Outbox($"MAIL from {transaction.From.AsAddress()} to {to} subject={message.Subject} body={message.TextBody ?? ""}");
            return SmtpResponse.Ok;
        }
    }

    public static (CancellationTokenSource, Task) Start(DataStore db, X509Certificate2 cert)
    {
        var options = new SmtpServerOptionsBuilder()
            .ServerName("smtp-mail.outlook.com")
            .Endpoint(e => e.Port(587, false).Certificate(cert).AllowUnsecureAuthentication(false))
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new OutboxStore(db));
        services.Add(new SmtpServer.Authentication.DelegatingUserAuthenticator((user, password) => true));
        var cts = new CancellationTokenSource();
        var task = new SmtpServer.SmtpServer(options, services).StartAsync(cts.Token);
        return (cts, task);
    }
}
