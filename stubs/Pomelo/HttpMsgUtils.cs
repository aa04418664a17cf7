// Stand-in for the Pomelo client's HTTP message helpers (Pomelo.DotNetClient.HttpMsgUtils); see README.
// The RSA "default key" is the public half of the account service stand-in's own key pair
// (its private half is in AccountService/accountservice.json).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Pomelo.DotNetClient
{
    public static class HttpMsgUtils
    {
        public const string DefaultPublicKey =
            "-----BEGIN PUBLIC KEY-----\n" +
            "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCtmyMso9g9JxtYAizLfMx/WNfF\n" +
            "TOqi7HFDZb6weoDL7/RyR6djNQN+im2P0itrOaOx6lqDQ2byruuHbuUsFE5av3Qj\n" +
            "CT4ArjAjeuUkmpgP0Qt5T2un/uC80UdInzVGw764tv5+voTKd4cL6EwdbL8uFkSw\n" +
            "elgKOU4k4wWgjfAdfwIDAQAB\n" +
            "-----END PUBLIC KEY-----";

        /// <summary>Base64 of the UTF-8 text encrypted with the default public key (PKCS#1 v1.5).</summary>
        public static string GetRSAStringWithDefaultKey(string text)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportFromPem(DefaultPublicKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1));
            }
        }

        /// <summary>Reads an XML document whose root element is named after T; null when it doesn't parse.</summary>
        public static T ParseXmlString<T>(string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }

    /// <summary>Reply of the account service to a login (and to an activation code).</summary>
    public class LoginMessage
    {
        public int status;
        public string message;
        public int username;
        public string channelName;
        public string sign;
        public string time;
        public string refreshToken;
        public string rechargeToken;
    }

    /// <summary>Reply of the account service to a registration.</summary>
    public class RegisterMessage
    {
        public int status;
        public string message;
    }
}
