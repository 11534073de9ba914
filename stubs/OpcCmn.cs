// Stand-in for the toolkit's client library, namespace Fenvovo.ClientAce.OpcCmn: the client
// certificate settings, certificates in the machine's X509 stores, and the server endpoint lookup.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.OpcCmn
{
	public enum WinStoreLocation { CurrentUser, LocalMachine, LocalMachineTrustStore }

	/// <summary>Where the client certificate is kept and what it is called.</summary>
	public static class CertificateConfiguration
	{
		static CertificateConfiguration()
		{
			// Until a program sets its own source, the client certificate is the program's, in the user's store.
			string program = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
			setCertificateSource("UA Applications", WinStoreLocation.CurrentUser, "urn:" + Environment.MachineName + ":" + program);
			CommonName = program;
		}

		public static string CertificateStoreName { get; private set; }
		public static WinStoreLocation CertificateStoreLocation { get; private set; }
		public static string ApplicationURI { get; private set; }
		public static byte[] ClientCertificateThumbprint { get; private set; }
		public static string CommonName { get; set; }

		public static void setCertificateSource(string storeName, WinStoreLocation storeLocation, string applicationURI)
		{
			setCertificateSource(storeName, storeLocation, null, applicationURI);
		}

		public static void setCertificateSource(string storeName, WinStoreLocation storeLocation, byte[] thumbprint, string applicationURI)
		{
			CertificateStoreName = storeName;
			CertificateStoreLocation = storeLocation;
			ClientCertificateThumbprint = thumbprint;
			ApplicationURI = applicationURI;
		}
	}

	/// <summary>An X509 certificate, with its private key when it has one.</summary>
	public class PkiCertificate
	{
		PkiCertificate(X509Certificate2 certificate) { Certificate = certificate; }

		/// <summary>The certificate with its private key as PKCS#12, kept for the store.</summary>
		byte[] m_Pfx;
		const string Password = "pfx";

		/// <summary>Mono's X509 stores keep no private keys, so the stand-in keeps them in a folder of its own.</summary>
		static string KeyFile(WinStoreLocation location, string storeName, byte[] thumbprint)
		{
			string root = Environment.GetFolderPath(location == WinStoreLocation.CurrentUser ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData);
			return System.IO.Path.Combine(root, "Fenvovo.ClientAce.Stubs", "keys", storeName, BitConverter.ToString(thumbprint).Replace("-", "") + ".pfx");
		}

		static PkiCertificate WithPrivateKey(WinStoreLocation location, string storeName, PkiCertificate certificate)
		{
			if (certificate.Certificate.HasPrivateKey)
				return certificate;
			string file = KeyFile(location, storeName, certificate.Thumbprint);
			return System.IO.File.Exists(file) ? new PkiCertificate(new X509Certificate2(System.IO.File.ReadAllBytes(file), Password, X509KeyStorageFlags.Exportable)) : null;
		}

		public X509Certificate2 Certificate { get; private set; }
		public byte[] Thumbprint { get { return Certificate.GetCertHash(); } }
		public byte[] toDER() { return Certificate.RawData; }

		public string ApplicationURI
		{
			get
			{
				var names = new X509CertificateParser().ReadCertificate(Certificate.RawData).GetSubjectAlternativeNames();
				var uri = names == null ? null : names.FirstOrDefault(n => (int)n[0] == GeneralName.UniformResourceIdentifier);
				return uri == null ? null : uri[1].ToString();
			}
		}

		/// <summary>The private key as PKCS#8 DER, or null.</summary>
		public byte[] PrivateKey
		{
			get
			{
				RSA rsa = Certificate.HasPrivateKey ? Certificate.PrivateKey as RSA : null;
				return rsa == null ? null : PrivateKeyInfoFactory.CreatePrivateKeyInfo(DotNetUtilities.GetRsaKeyPair(rsa).Private).GetDerEncoded();
			}
		}

		/// <summary>Makes a new self-signed certificate (the framework under Mono cannot).</summary>
		public static PkiCertificate Create(string applicationUri, string commonName, string domainName, string ipAddress, string[] subjectParts)
		{
			SecureRandom random = new SecureRandom();
			RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
			keys.Init(new KeyGenerationParameters(random, 2048));
			AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
			X509Name name = new X509Name("CN=" + (string.IsNullOrEmpty(commonName) ? "ClientAce" : commonName.Replace(",", " ")));
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			generator.SetIssuerDN(name);
			generator.SetSubjectDN(name);
			generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			generator.SetNotAfter(DateTime.UtcNow.AddYears(5));
			generator.SetPublicKey(pair.Public);
			var alternatives = new System.Collections.Generic.List<GeneralName>();
			if (!string.IsNullOrEmpty(applicationUri)) alternatives.Add(new GeneralName(GeneralName.UniformResourceIdentifier, applicationUri));
			if (!string.IsNullOrEmpty(domainName)) alternatives.Add(new GeneralName(GeneralName.DnsName, domainName));
			if (!string.IsNullOrEmpty(ipAddress)) alternatives.Add(new GeneralName(GeneralName.IPAddress, ipAddress));
			if (alternatives.Count > 0)
				generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(alternatives.ToArray()));
			Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });
			using (var stream = new System.IO.MemoryStream())
			{
				store.Save(stream, Password.ToCharArray(), random);
				return new PkiCertificate(new X509Certificate2(stream.ToArray(), Password, X509KeyStorageFlags.Exportable)) { m_Pfx = stream.ToArray() };
			}
		}

		public static PkiCertificate fromDER(byte[] der)
		{
			return new PkiCertificate(new X509Certificate2(der));
		}

		static X509Store Open(WinStoreLocation location, string storeName, OpenFlags flags)
		{
			X509Store store = new X509Store(storeName, location == WinStoreLocation.CurrentUser ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
			store.Open(flags);
			return store;
		}

		static PkiCertificate Find(WinStoreLocation location, string storeName, bool privateKey, Func<PkiCertificate, bool> match)
		{
			X509Store store = Open(location, storeName, OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
			try
			{
				return store.Certificates.Cast<X509Certificate2>().Select(c => new PkiCertificate(c))
					.Select(c => privateKey ? WithPrivateKey(location, storeName, c) : c).FirstOrDefault(c => c != null && match(c));
			}
			finally
			{
				store.Close();
			}
		}

		public static PkiCertificate fromWindowsStore(WinStoreLocation location, string storeName, byte[] thumbprint)
		{
			try { return Find(location, storeName, false, c => c.Thumbprint.SequenceEqual(thumbprint)); }
			catch (CryptographicException) { return null; }
		}

		public static PkiCertificate fromWindowsStoreWithPrivateKey(WinStoreLocation location, string storeName, byte[] thumbprint)
		{
			try { return Find(location, storeName, true, c => c.Thumbprint.SequenceEqual(thumbprint)); }
			catch (CryptographicException) { return null; }
		}

		public static PkiCertificate fromWindowsStoreWithPrivateKey(WinStoreLocation location, string storeName, string applicationURI)
		{
			try { return Find(location, storeName, true, c => c.ApplicationURI == applicationURI); }
			catch (CryptographicException) { return null; }
		}

		public void toWindowsStore(WinStoreLocation location, string storeName)
		{
			X509Store store = Open(location, storeName, OpenFlags.ReadWrite);
			store.Add(new X509Certificate2(Certificate.RawData));
			store.Close();
		}

		public void toWindowsStoreWithPrivateKey(WinStoreLocation location, string storeName)
		{
			toWindowsStore(location, storeName);
			string file = KeyFile(location, storeName, Thumbprint);
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			System.IO.File.WriteAllBytes(file, m_Pfx ?? Certificate.Export(X509ContentType.Pkcs12, Password));
		}
	}

	/// <summary>Finds servers' endpoints; here the server stand-in's own.</summary>
	public class OpcServerEnum
	{
		static byte[] s_ServerCertificate;

		/// <summary>The server stand-in's certificate, made once a process.</summary>
		internal static byte[] ServerCertificate
		{
			get
			{
				lock (typeof(OpcServerEnum))
					return s_ServerCertificate ?? (s_ServerCertificate = PkiCertificate.Create("urn:" + Environment.MachineName + ":OpcServerStandIn", "OPC server stand-in", Environment.MachineName, null, new string[0]).toDER());
			}
		}

		public void getCertificateForEndpoint(string url, string securityPolicyUri, byte messageSecurityMode, out byte[] serverCertificate)
		{
			Uri uri = new Uri(url);
			if (uri.Scheme != "opc.tcp" || !OpcServerStandIn.IsThisMachine(uri.Host))
				throw new Exception("No endpoint found at " + url + ".");
			serverCertificate = ServerCertificate;
		}
	}
}
