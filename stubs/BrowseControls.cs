// Stand-in for the toolkit's client library, namespace Fenvovo.ClientAce.BrowseControls: only the
// types and members that the project's files call (trace, server URL, access rights, the dialogs
// of a secured UA connection).
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Fenvovo.ClientAce.OpcCmn;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.BrowseControls
{
	public enum OpcType { UNKNOWN, DA, UA }

	public enum AccessRights { ReadOnly = 1, WriteOnly = 2, ReadWritable = 3 }

	public class CustomTrace
	{
		public const string OpcConnector = "OpcConnector";
		static readonly CustomTrace s_Instance = new CustomTrace();

		public static CustomTrace GetInstance() { return s_Instance; }

		/// <summary>Writes the formatted line to the framework's trace.</summary>
		public void TraceCode(string source, TraceEventType eventType, int id, string location, string format, params object[] args)
		{
			Trace.WriteLine(string.Format("{0} {1} {2} {3}: {4}", source, eventType, id, location, string.Format(format, args)));
		}
	}

	/// <summary>A server URL with the UA security settings that go with it; equal by URL.</summary>
	public class OpcUrl : IComparable
	{
		public OpcUrl(string url)
		{
			Url = url ?? string.Empty;
			string[] parts = Url.Split(new[] { "://" }, 2, StringSplitOptions.None);
			if (parts.Length == 2 && parts[0].ToLowerInvariant() == "opcda")
			{
				Type = OpcType.DA;
				string[] path = parts[1].Split('/');
				ProgID = path.Length > 1 ? path[1] : string.Empty;
			}
			else if (parts.Length == 2 && parts[0].ToLowerInvariant() == "opc.tcp")
				Type = OpcType.UA;
		}

		public string Url { get; private set; }
		public OpcType Type { get; private set; }
		public string ProgID { get; set; } = string.Empty;
		public string SecurityPolicyUri { get; set; } = "http://opcfoundation.org/UA/SecurityPolicy#None";
		public byte MessageSecurityMode { get; set; } = 1;
		public byte[] ServerCertificate { get; set; }
		public byte[] ClientCertificate { get; set; }
		public byte[] ClientPrivateKey { get; set; }
		public WinStoreLocation CertificateStoreLocation { get; set; }
		public string CertificateStoreName { get; set; }
		public UserIdentityToken UserIdentity { get; set; } = new UserIdentityToken();

		public int CompareTo(object obj)
		{
			OpcUrl other = obj as OpcUrl;
			return other == null ? 1 : string.Compare(Url, other.Url, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj) { return CompareTo(obj) == 0; }
		public override int GetHashCode() { return Url.ToLowerInvariant().GetHashCode(); }
		public override string ToString() { return Url; }

		public static string[] OpcUrlArrayToStringArray(OpcUrl[] urls)
		{
			return urls == null ? new string[0] : urls.Select(u => u.Url).ToArray();
		}
	}

	/// <summary>A plain dialog of labelled text boxes with OK and Cancel.</summary>
	public class FieldDialog : Form
	{
		int m_Top = 12;

		protected FieldDialog(string title)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(420, 60);
		}

		protected TextBox AddField(string label, bool readOnly = false)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, m_Top + 3), Size = new Size(130, 20) });
			TextBox box = new TextBox { Location = new Point(145, m_Top), Size = new Size(260, 20), ReadOnly = readOnly, Name = "textBox" + label.Replace(" ", "").TrimEnd(':') };
			Controls.Add(box);
			m_Top += 28;
			return box;
		}

		protected void AddButtons(string ok, string cancel)
		{
			Button okButton = new Button { Text = ok, Location = new Point(230, m_Top + 8), Size = new Size(85, 25), Name = "buttonOK" };
			Button cancelButton = new Button { Text = cancel, DialogResult = DialogResult.Cancel, Location = new Point(320, m_Top + 8), Size = new Size(85, 25), Name = "buttonCancel" };
			okButton.Click += (s, e) => { if (Accept()) DialogResult = DialogResult.OK; };
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(420, m_Top + 45);
		}

		protected virtual bool Accept() { return true; }
	}

	/// <summary>Asks for the client certificate's details; OK creates the self-signed certificate.</summary>
	public class CreateCertificateDialog : FieldDialog
	{
		readonly TextBox m_Uri, m_Ip, m_Domain, m_Name, m_Org, m_Unit, m_Locality, m_State, m_Country;

		public CreateCertificateDialog() : base("Create Client Certificate")
		{
			m_Uri = AddField("Application URI:");
			m_Name = AddField("Common Name:");
			m_Domain = AddField("Domain Name:");
			m_Ip = AddField("IP Address:");
			m_Org = AddField("Organization:");
			m_Unit = AddField("Organization Unit:");
			m_Locality = AddField("Locality:");
			m_State = AddField("State:");
			m_Country = AddField("Country:");
			AddButtons("Create", "Cancel");
		}

		public string ApplicationURI { get { return m_Uri.Text; } set { m_Uri.Text = value; } }
		public string IPAddress { get { return m_Ip.Text; } set { m_Ip.Text = value; } }
		public string DomainName { get { return m_Domain.Text; } set { m_Domain.Text = value; } }
		public string CommonName { get { return m_Name.Text; } set { m_Name.Text = value; } }
		public string Organization { get { return m_Org.Text; } set { m_Org.Text = value; } }
		public string OrganizationUnit { get { return m_Unit.Text; } set { m_Unit.Text = value; } }
		public string Locality { get { return m_Locality.Text; } set { m_Locality.Text = value; } }
		public string State { get { return m_State.Text; } set { m_State.Text = value; } }
		public string Country { get { return m_Country.Text; } set { m_Country.Text = value; } }
		public PkiCertificate Certificate { get; private set; }

		protected override bool Accept()
		{
			try
			{
				Certificate = PkiCertificate.Create(ApplicationURI, CommonName, DomainName, IPAddress,
					new[] { Organization, OrganizationUnit, Locality, State, Country });
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}
	}

	/// <summary>Shows the server's certificate; OK trusts it.</summary>
	public class ShowCertificateDialog : FieldDialog
	{
		public ShowCertificateDialog(PkiCertificate certificate) : base("Server Certificate")
		{
			AddField("Subject:", true).Text = certificate.Certificate.Subject;
			AddField("Issuer:", true).Text = certificate.Certificate.Issuer;
			AddField("Application URI:", true).Text = certificate.ApplicationURI;
			AddField("Valid from:", true).Text = certificate.Certificate.NotBefore.ToString();
			AddField("Valid until:", true).Text = certificate.Certificate.NotAfter.ToString();
			AddField("Thumbprint:", true).Text = certificate.Certificate.Thumbprint;
			AddButtons("Trust", "Reject");
		}
	}

	/// <summary>Asks for the user name and password of a UA session.</summary>
	public class UserNameDlg : FieldDialog
	{
		readonly TextBox m_User, m_Password;

		public UserNameDlg() : base("User Name")
		{
			m_User = AddField("User name:");
			m_Password = AddField("Password:");
			m_Password.UseSystemPasswordChar = true;
			AddButtons("OK", "Cancel");
		}

		public string Username { get { return m_User.Text; } set { m_User.Text = value; } }
		public string Password { get { return m_Password.Text; } set { m_Password.Text = value; } }
	}
}
