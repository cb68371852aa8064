// Stand-in for Microsoft Web Services Enhancements 3.0 (Microsoft.Web.Services3.dll, not on NuGet):
// only the members that the Yellowbill server's proxies call. The request gets a SOAP header with a
// WS-Security username token and timestamp and the WS-Addressing action, destination and message id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Microsoft.Web.Services3.Addressing;
using Microsoft.Web.Services3.Security.Tokens;

namespace Microsoft.Web.Services3
{
	/// <summary>
	/// The option argument is ignored in this stub, so the password always goes out as a
	/// PasswordText UsernameToken; in WSE 3.0 the PasswordOption chooses whether the password is
	/// sent as plain text, as a hashed digest or not at all.
	/// </summary>
	public class WebServicesClientProtocol : SoapHttpClientProtocol
	{
		private readonly SoapContext requestSoapContext = new SoapContext();

		/// <summary>
		/// The logical address of the service (wsa:To); its Via is where the request is sent.
		/// </summary>
		public EndpointReference Destination { get; set; }

		public SoapContext RequestSoapContext
		{
			get { return requestSoapContext; }
		}

		protected override WebRequest GetWebRequest(Uri uri)
		{
			return base.GetWebRequest(Destination.Via.Value);
		}

		protected override XmlWriter GetWriterForMessage(SoapClientMessage message, int bufferSize)
		{
			var encoding = RequestEncoding ?? new UTF8Encoding(false);
			return new HeaderWriter(new StreamWriter(message.Stream, encoding, Math.Max(bufferSize, 512)), this, message.Action);
		}

		/// <summary>
		/// Writes the security and addressing header just before the SOAP body starts.
		/// </summary>
		private sealed class HeaderWriter : XmlTextWriter
		{
			private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
			private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
			private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
			private const string Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
			private const string PasswordText = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";

			private readonly WebServicesClientProtocol client;
			private readonly string action;
			private bool headerWritten;

			public HeaderWriter(TextWriter writer, WebServicesClientProtocol client, string action) : base(writer)
			{
				this.client = client;
				this.action = action;
			}

			public override void WriteStartElement(string prefix, string localName, string ns)
			{
				if (!headerWritten && localName == "Body" && ns == Soap)
				{
					headerWritten = true;
					WriteHeader(prefix);
				}
				base.WriteStartElement(prefix, localName, ns);
			}

			private void WriteHeader(string soapPrefix)
			{
				var security = client.RequestSoapContext.Security;
				var created = DateTime.UtcNow;

				base.WriteStartElement(soapPrefix, "Header", Soap);
				base.WriteStartElement("wsa", "Action", Wsa);
				WriteString(action);
				WriteEndElement();
				base.WriteStartElement("wsa", "MessageID", Wsa);
				WriteString("urn:uuid:" + Guid.NewGuid());
				WriteEndElement();
				base.WriteStartElement("wsa", "To", Wsa);
				WriteString(client.Destination.Address.ToString());
				WriteEndElement();
				base.WriteStartElement("wsse", "Security", Wsse);
				base.WriteStartElement("wsu", "Timestamp", Wsu);
				base.WriteStartElement("wsu", "Created", Wsu);
				WriteString(XmlConvert.ToString(created, "yyyy-MM-ddTHH:mm:ssZ"));
				WriteEndElement();
				base.WriteStartElement("wsu", "Expires", Wsu);
				WriteString(XmlConvert.ToString(created.AddSeconds(security.Timestamp.TtlInSeconds), "yyyy-MM-ddTHH:mm:ssZ"));
				WriteEndElement();
				WriteEndElement();
				foreach (var token in security.Tokens)
				{
					base.WriteStartElement("wsse", "UsernameToken", Wsse);
					base.WriteStartElement("wsse", "Username", Wsse);
					WriteString(token.Username);
					WriteEndElement();
					base.WriteStartElement("wsse", "Password", Wsse);
					WriteAttributeString("Type", PasswordText);
					WriteString(token.Password);
					WriteEndElement();
					WriteEndElement();
				}
				WriteEndElement();
				WriteEndElement();
			}
		}
	}

	public class SoapContext
	{
		private readonly Security.Security security = new Security.Security();

		public Security.Security Security
		{
			get { return security; }
		}
	}
}

namespace Microsoft.Web.Services3.Security
{
	public class Security
	{
		private readonly List<UsernameToken> tokens = new List<UsernameToken>();
		private readonly Utility.Timestamp timestamp = new Utility.Timestamp();

		public List<UsernameToken> Tokens
		{
			get { return tokens; }
		}

		public Utility.Timestamp Timestamp
		{
			get { return timestamp; }
		}
	}
}

namespace Microsoft.Web.Services3.Security.Utility
{
	public class Timestamp
	{
		/// <summary>Seconds between Created and Expires.</summary>
		public int TtlInSeconds { get; set; }
	}
}

namespace Microsoft.Web.Services3.Security.Tokens
{
	public enum PasswordOption
	{
		SendPlainText
	}

	/// <summary>
	/// A user name and password sent as they are (PasswordText).
	/// </summary>
	public class UsernameToken
	{
		public UsernameToken(string username, string password, PasswordOption option)
		{
			Username = username;
			Password = password;
		}

		public string Username { get; private set; }

		public string Password { get; private set; }
	}
}

namespace Microsoft.Web.Services3.Addressing
{
	public class EndpointReference
	{
		public EndpointReference(Uri address)
		{
			Address = address;
		}

		public Uri Address { get; private set; }

		public Referral.Via Via { get; set; }
	}
}

namespace Microsoft.Web.Services3.Referral
{
	public class Via
	{
		public Via(Uri value)
		{
			Value = value;
		}

		public Uri Value { get; private set; }
	}
}
