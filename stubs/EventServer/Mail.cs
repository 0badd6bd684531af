// Stand-in event server: a mail the server would send; the mail server is a stand-in, so mails
// stay in the store's outbox.
namespace EventServer
{
    public record Mail(string To, string Subject, string Body);
}
