/*
 * A script plugin that sends e-mail over SMTP. Host, port, SSL flag and credentials are held in
 * OString, OInteger and OBoolean wrappers that scripts can set. The SmtpClient is built on the
 * first send from the values current at that moment and then reused, so later property changes do
 * not reach it. The shorter sendEmail overloads fill in the default sender, which
 * setDefaultFromEmail or SourceAdress can replace.
 */
using System.Net.Mail;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins
{
	/// <summary>
	/// Summary description for PlgEmail.
	/// </summary>
	public class PlgEmail : Plugin
	{
		protected SmtpClient smtp = null;
		private string sourceAdress = "sender@mailer.example";
		private OString smtpHost = new OString();
		/// <summary>
		/// The port defaults to 25 and SSL defaults to off.
		/// </summary>
		private OInteger port = new OInteger( 25 );
		private OBoolean ssl = new OBoolean( false );
		private OString user = new OString();
		private OString pass = new OString();

		public PlgEmail()
		{
		}

		public string SourceAdress
		{
			get
			{
				return sourceAdress;
			}
			set
			{
				sourceAdress = value;
			}
		}
		public OString SmtpHost
		{
			get
			{
				return smtpHost;
			}
			set
			{
				smtpHost = value;
			}
		}
		public OInteger Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}
		public OBoolean Ssl
		{
			get
			{
				return ssl;
			}
			set
			{
				ssl = value;
			}
		}
		public OString User
		{
			get
			{
				return user;
			}
			set
			{
				user = value;
			}
		}
		public OString Pass
		{
			get
			{
				return pass;
			}
			set
			{
				pass = value;
			}
		}

		private OVoid initSMTP()
		{
			smtp = new SmtpClient( smtpHost.get(), (int) port.get() );
			// The null checks are needed because the setters accept null. Credentials are attached
			// only when both user and pass are set.
			if ( ssl != null )			
				smtp.EnableSsl = ssl.get();
			if ( user != null && pass != null )
			{
				smtp.Credentials = new System.Net.NetworkCredential(
					user.get(), pass.get() );
			}

			return OVoid.getVoid();
		}
		
		public OVoid setDefaultFromEmail( OString from )
		{
			sourceAdress = from.get();

			return OVoid.getVoid();
		}

		private void checkSMTP()
		{
			// Only the first call builds the client, and later calls reuse it.
			if ( smtp == null )
				initSMTP();
		}

		public OVoid sendEmail( OString from, OString to,
			OString subject, OString body )
		{
			checkSMTP();

			// The using block disposes the message after Send returns or throws.
			using ( MailMessage mailMessage = new MailMessage(
				from.get(), to.get(), subject.get(), body.get() ) )
				smtp.Send( mailMessage );

			return OVoid.getVoid();
		}

		public OVoid sendEmail( OString to, OString subject, OString body )
		{
			return sendEmail( new OString( sourceAdress ), to, subject, body );
		}

		public OVoid sendEmail( OString to, OString message )
		{
			// The message text serves as both subject and body.
			return sendEmail( new OString( sourceAdress ), to, message, message );
		}
	}
}
