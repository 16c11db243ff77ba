/*
 * Overrides UnityWebRequest certificate checking. Null or empty data is rejected at once.
 * Otherwise the raw bytes are parsed; if PUB_KEY holds text, the certificate's public key string
 * must match it, and if not, the certificate must build a valid X509 chain. Any exception while
 * parsing or building counts as a rejection.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

namespace Core.AssetLoadTool.Asset
{
    public class CustomCertificateHandler : CertificateHandler
    {
        // Encoded RSAPublicKey
        private static readonly string PUB_KEY = "";

        /// <summary>
        /// 重写自定义证书验证
        /// </summary>
        /// <param name="certificateData"></param>
        /// <returns></returns>
        protected override bool ValidateCertificate(byte[] certificateData)
        {
            if (certificateData == null || certificateData.Length == 0)
            {
                return false;
            }

            try
            {
                X509Certificate2 certificate = new X509Certificate2(certificateData);
                if (!string.IsNullOrEmpty(PUB_KEY))
                {
                    // This is an exact, case-sensitive comparison, so PUB_KEY must use the same
                    // hex casing that GetPublicKeyString returns.
                    return certificate.GetPublicKeyString().Equals(PUB_KEY);
                }

                X509Chain chain = new X509Chain();
                return chain.Build(certificate);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
