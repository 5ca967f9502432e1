// Stand-in for BestHTTP's certificate check interface (Org.BouncyCastle.Crypto.Tls, in BestHTTP's
// copy of BouncyCastle; the BouncyCastle.NetCore package has no such type). CustomVerifier.cs
// implements it; nothing calls it (TLS is HttpClient's here), so it declares no member: the
// method, IsValid(Uri, X509CertificateStructure[]), would need BouncyCastle in this library.
namespace Org.BouncyCastle.Crypto.Tls
{
    public interface ICertificateVerifyer
    {
    }
}
