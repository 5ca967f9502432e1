/*
 * Checks a TLS server's certificate list for the BouncyCastle TLS layer. It builds the chain with
 * .NET's X509Chain without revocation checks, then accepts the host only if it matches the
 * certificate's DNS name or one of its subject alternative names.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;

namespace SytaTo
{
	internal class CustomVerifier : ICertificateVerifyer
	{
		public bool IsValid(Uri serverUri, X509CertificateStructure[] certs)
		{
			if (serverUri == null || certs == null || certs.Length == 0)
			{
				return false;
			}

			X509Certificate2 server = new X509Certificate2(certs[0].GetEncoded());
			X509Chain chain = new X509Chain();
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			// certs[0] is taken as the server's own certificate; the rest are added only as
			// intermediates for chain building.
			for (int i = 1; i < certs.Length; i++)
			{
				chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(certs[i].GetEncoded()));
			}
			if (!chain.Build(server))
			{
				return false;
			}

			string host = serverUri.Host;
			if (MatchesHost(server.GetNameInfo(X509NameType.DnsName, false), host))
			{
				return true;
			}
			foreach (System.Security.Cryptography.X509Certificates.X509Extension extension in server.Extensions)
			{
				// This OID is subjectAltName. Its formatted text is a comma-separated list of
				// "kind=value" entries, and each value is compared with the host.
				if (extension.Oid == null || extension.Oid.Value != "2.5.29.17")
					continue;
				foreach (string part in extension.Format(false).Split(','))
				{
					string entry = part.Trim();
					int index = entry.IndexOf('=');
					if (index > 0 && MatchesHost(entry.Substring(index + 1).Trim(), host))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static bool MatchesHost(string name, string host)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(host))
			{
				return false;
			}
			// A wildcard covers exactly one label. For example, "*.example.com" matches
			// "a.example.com" because both give ".example.com", but it does not match
			// "example.com" or "a.b.example.com".
			if (name.StartsWith("*."))
			{
				int dot = host.IndexOf('.');
				return dot > 0 && string.Equals(host.Substring(dot), name.Substring(1), StringComparison.OrdinalIgnoreCase);
			}
			return string.Equals(name, host, StringComparison.OrdinalIgnoreCase);
		}
	}
}
