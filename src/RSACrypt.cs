/*
 * Encrypts UTF-8 text with OAEP-padded RSA and writes the ciphertext as decimal byte values joined
 * by semicolons; getDecryptKey parses that form back and decrypts it. Both directions open a
 * provider whose container is named by the key field, so a round trip needs that same container.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SytaTo {

public class RSACrypt
{
    string val;
	// 公钥
	private string key = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC\\/8wDVjkHI\\/+eKYfgY1PXZ1sza\\nJ7+M2Xqne74HloaTW0lA7dJcwOwRLwhioPzOWAjqUjM\\/G6KNbuUXhvRXLe2HTBWP\\nrlsBJtCScxj\\/ugiE1jqWpH\\/pL2ve+iKbHIrce3UQrdqcR\\/Ll\\/xWJRxUjysykurt8\\nbqJHnwwLZbuQBMXN1wIDAQAB";
	public RSACrypt(){}
	/// <summary>
    /// 加密
	/// </summary>
    public string getEncyrptKey(string str){
        byte[] vb = Encoding.UTF8.GetBytes(str);
        return Encrypt(vb);
    } 

    /// <summary>
    /// 解密
	/// </summary>
    public string getDecryptKey(string text){
        string str = text;
        string[] strContents = str.Split(';');
        var tt = new byte[strContents.Length];
        for(int i = 0; i < strContents.Length; i++){
            // Each piece must be a decimal from 0 to 255: an empty or non-numeric piece, including
            // an empty input, throws FormatException, and larger numbers throw OverflowException.
            tt[i] = byte.Parse(strContents[i]);
        }
        return Decrypt(tt);
        
    }
    
	private string Encrypt(byte[] vb)
	{

        RSACryptoServiceProvider SetRSAKey = new RSACryptoServiceProvider(new CspParameters{ KeyContainerName = key });

		byte[] EncryptBytes = SetRSAKey.Encrypt(vb,true);
        bool isFirst = true;
        val = string.Empty;
        // Ciphertext bytes {12, 0, 255} become "12;0;255", which is also kept in val.
        foreach(var a in EncryptBytes){
            if(isFirst){
                val += a;
                isFirst = false;
            }else{
                val = val + ";" + a;
                val.Trim();
            }
        }
        return val;
				
	}
	
	private string Decrypt(byte[] ba) {
        RSACryptoServiceProvider SetRSAKey = new RSACryptoServiceProvider(new CspParameters{ KeyContainerName = key });

		byte[] baDec = SetRSAKey.Decrypt(ba,true);

		string sDec = Encoding.UTF8.GetString(baDec);

		return sDec;
	}
	
}

}
