// Stand-in for the UTMail plugin (UT.Mail): composing a mail hands it on to System.Net.Mail, which drops it as an
// .eml file into the outbox folder under the persistent data path (no mail server is contacted).
namespace UT
{
	public class MailMessage : global::System.Net.Mail.MailMessage { }

	public static class Mail
	{
		/// <summary>The folder the composed mails are written to.</summary>
		public static string OutboxPath => global::System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Outbox");

		/// <summary>
		/// chooserTitle is ignored; UTMail itself opens the platform's mail composer instead.
		/// </summary>
		public static void Compose(MailMessage message, string chooserTitle = null)
		{
			global::System.IO.Directory.CreateDirectory(OutboxPath);
			if (message.From == null) message.From = new global::System.Net.Mail.MailAddress("player@localhost");
			using (var client = new global::System.Net.Mail.SmtpClient())
			{
				client.DeliveryMethod = global::System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
				client.PickupDirectoryLocation = OutboxPath;
				client.Send(message);
			}
			UnityEngine.Debug.Log("Mail composed to " + message.To + ": " + message.Subject);
		}
	}
}

namespace UT.System.Net.Mail
{
	public class MailAddress : global::System.Net.Mail.MailAddress
	{
		public MailAddress(string address, string displayName) : base(address, displayName) { }
	}

	public class Attachment : global::System.Net.Mail.Attachment
	{
		public Attachment(string fileName) : base(fileName) { }
	}
}
