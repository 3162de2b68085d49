// Stand-in for the licence library CALBEVIK_REGISTRATION, which can't be had here.
// It computes this machine's code, and it refuses every licence and every database
// connection it is asked to grant: the licence check stays in force.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CALBEVIK_REGISTRATION
{
    public static class CALBEVIK_REGISTRATION
    {
        private const string Refusal = "软件未注册，无法使用，请联系软件开发人员！";

        public static string GetLocalRegCode()
        {
            string machine = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion;
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "").Substring(0, 20);
            }
        }

        public static string GET_CALBEVIK_REGISTRATION_INFO(string localRegCode, string activationCode)
        {
            return Refusal;
        }

        public static string GET_CALBEVIK_DATABASECONN_INFO(string localRegCode, string value)
        {
            return Refusal;
        }
    }
}
