/*
 * Emails files in one of two ways. One builds a message and passes it to UT.Mail.Compose; the
 * other sends it directly through a System.Net.Mail SmtpClient. emailFiles zips a directory and
 * sends the archive through emailFile. isValidEmail checks an address by parsing it with
 * MailAddress.
 */
using System;
using System.Net;
using System.Net.Mail;
using UnityEngine;

public class NetworkManager : MonoSingleton<NetworkManager>
{
	#region Email

	/**
* Generate an email with the profile file as an attachment.
* The user needs to have an email configured on the device.
*/
	public void emailFile(string address, string subject, string body, string filepath, bool withUserClient = true, CommonDelegates.StringDelegate callback = null)
	{
		// An empty address, or a null subject, body or path, returns silently without invoking the
		// callback.
		if (TextUtil.isNullOrEmpty(address) || subject == null || body == null || filepath == null)
		{
			return;
		}

		if (withUserClient)
		{
			using (var m = new UT.MailMessage())
			{
				m.To.Add(address);
				m.Subject = subject;
				m.Body = body;
				if (!withUserClient)
				{
					m.From = new UT.System.Net.Mail.MailAddress("beta.tester@mail.example", "Beta Tester");
				}

				// The file is attached only if it exists; otherwise the message goes out without
				// an attachment.
				if (SystemUtil.fileExists(filepath))
				{
					m.Attachments.Add(new UT.System.Net.Mail.Attachment(filepath));
				}

				UT.Mail.Compose(m, "Choose email app");

				// The callback receives the file path right after Compose returns.
				if (callback != null)
				{
					callback(filepath);
				}
			}
		}
		else
		{
			sendMailWithSMTPClient(address, subject, body, filepath, callback);
		}
	}

	/// <summary>
	/// Does nothing if the directory is missing. The archive path is the directory path plus the
	/// zip extension, so the archive lands beside the directory. It is emailed only if compression
	/// succeeds, and no callback is passed on.
	/// </summary>
	public void emailFiles(string address, string subject, string body, string dir, string zipNamePrefix, bool withUserClient = true)
	{
		if (TextUtil.isNullOrEmpty(address) || subject == null || body == null || dir == null || !SystemUtil.dirExists(dir))
		{
			return;
		}

		if (zipNamePrefix == null)
		{
			zipNamePrefix = string.Empty;
		}

		string zipFilepath = null;
		zipFilepath = dir + SharedData.zipFileExtension;

		if (ZipUtils.CompressDirectory(zipFilepath, dir))
		{
			emailFile(address, subject, body, zipFilepath, withUserClient);
		}
	}

	/// <summary>
	/// Builds the message with a fixed sender and connects to the SMTP server with SSL enabled.
	/// </summary>
	protected static void sendMailWithSMTPClient(string address, string subject, string body, string filepath, CommonDelegates.StringDelegate callback = null)
	{
		if (TextUtil.isNullOrEmpty(address) || subject == null || body == null || filepath == null)
		{
			return;
		}

		using (var mail = new MailMessage())
		{
			mail.To.Add(address);
			mail.Subject = subject;
			mail.Body = body;


			mail.From = new MailAddress("beta.tester@mail.example", "Beta Tester");

			if (SystemUtil.fileExists(filepath))
			{
				mail.Attachments.Add(new Attachment(filepath));
			}

			SmtpClient SmtpServer = new SmtpClient("smtp.gmail.com", 587);
			SmtpServer.Credentials = new NetworkCredential("beta.tester@mail.example"
				, "<SMTP_PASSWORD>") as ICredentialsByHost;
			SmtpServer.EnableSsl = true;

			SmtpServer.UseDefaultCredentials = false;

			// A failed send is only logged, and the callback below still receives the path.
			try
			{
				SmtpServer.Send(mail);
			}
			catch (Exception e)
			{
				PELSARAEngine.Debugger.Log("Could not send email : " + e);
			}

			if (callback != null)
			{
				callback(filepath);
			}
		}
	}

	/// <summary>
	/// The parse must succeed and give back exactly the input, so a form with a display name fails.
	/// The host must contain a dot that is not at its end, and the user part must not be empty.
	/// </summary>
	public static bool isValidEmail(string email)
	{
		if (TextUtil.isNullOrEmpty(email))
		{
			return false;
		}

		try
		{
			var addr = new System.Net.Mail.MailAddress(email);
			return addr.Address == email &&
			       addr.Host != String.Empty &&
			       addr.Host.Contains(".") &&
			       !addr.Host.EndsWith(".") &&
			       addr.User != String.Empty;
		}
		catch
		{
			return false;
		}
	}

	#endregion
}
