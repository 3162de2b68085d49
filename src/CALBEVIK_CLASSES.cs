/*
 * Groups small helpers: a directory check, an MD5 hex digest, AES-CBC string encryption with
 * Base64 text, and JSON load and save through Newtonsoft.Json. The settings, activation-code and
 * database classes are plain JSON shapes. Their LOAD methods ignore the instance they are called
 * on and return a new object read by CALBEVIK_JSON.Load, so callers must keep the returned value.
 * CALBEVIK_JSON_HXST goes the other way and writes a given object with CALBEVIK_JSON.Save.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace ChouJiang
{
    public class normemex_class_calbevik
    {
    }

    public class CALBEVIK_COMMON_CLASS
    {
        public bool isDirExists(string path)
        {
            return Directory.Exists(path);
        }
    }

    public class CALBEVIK_MD5
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of the input, with null treated as an empty string, and returns
        /// the 16 hash bytes as 32 lowercase hex characters, two per byte via "x2".
        /// </summary>
        public string ComputeMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder(32);
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }

    // AES-CBC，密文为 Base64 文本
    public class CALBEVIK_AES
    {
        /// <summary>
        /// Key and IV are the raw UTF-8 bytes of the constructor strings, so the key must encode to
        /// 16, 24 or 32 bytes and the IV to 16 bytes; other lengths make Create throw when it
        /// assigns them.
        /// </summary>
        private readonly byte[] key;
        private readonly byte[] iv;

        public CALBEVIK_AES(string key, string iv)
        {
            this.key = Encoding.UTF8.GetBytes(key);
            this.iv = Encoding.UTF8.GetBytes(iv);
        }

        public string AESEncrypt(string plainText)
        {
            using (Aes aes = Create())
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                byte[] input = Encoding.UTF8.GetBytes(plainText ?? "");
                // A null input is encrypted as an empty string, which still yields one full
                // 16-byte PKCS7 padding block (24 Base64 characters), so the result is never
                // empty.
                return Convert.ToBase64String(t.TransformFinalBlock(input, 0, input.Length));
            }
        }

        public string AESDecrypt(string cipherText)
        {
            using (Aes aes = Create())
            using (ICryptoTransform t = aes.CreateDecryptor())
            {
                // Malformed Base64 throws FormatException here; a wrong key or IV, or altered
                // text, usually fails in TransformFinalBlock with a CryptographicException when
                // the padding does not check out.
                byte[] input = Convert.FromBase64String(cipherText ?? "");
                return Encoding.UTF8.GetString(t.TransformFinalBlock(input, 0, input.Length));
            }
        }

        /// <summary>
        /// Builds a fresh Aes per call so the encryptor and decryptor share the same CBC mode,
        /// PKCS7 padding, key and IV; the caller disposes it.
        /// </summary>
        private Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }
    }

    // 各 JSON 文件的读写
    public static class CALBEVIK_JSON
    {
        public static T Load<T>(string path) where T : new()
        {
            // A missing file, and a file holding the JSON literal null, both give a default T;
            // malformed JSON still throws.
            if (!File.Exists(path))
            {
                return new T();
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8)) ?? new T();
        }

        public static void Save(object obj, string path)
        {
            // Creates the target folder first, because WriteAllText does not create directories;
            // the text is indented and written as UTF-8 without a byte order mark.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented), new UTF8Encoding(false));
        }
    }

    public class CALBEVIK_JSON_SETTINGS
    {
        public string SETTINGS_WHICH_DATABASE { get; set; } = "";
        public string SETTINGS_DATABASE { get; set; } = "";
        public string SETTINGS_CAN_CONN_YUN { get; set; } = "";
        public string SETTINGS_CAN_WRITE_LOG { get; set; } = "";

        public CALBEVIK_JSON_SETTINGS LOAD_SETTINGS_FROM_JSON(string path)
        {
            return CALBEVIK_JSON.Load<CALBEVIK_JSON_SETTINGS>(path);
        }
    }

    public class CALBEVIK_JSON_ACTIVATION_CODE
    {
        public string ACTIVATION_CODE_STR { get; set; } = "";

        public CALBEVIK_JSON_ACTIVATION_CODE LOAD_ACTIVATION_CODE_FROM_JSON(string path)
        {
            return CALBEVIK_JSON.Load<CALBEVIK_JSON_ACTIVATION_CODE>(path);
        }
    }

    public class CALBEVIK_JSON_DATABASE
    {
        public string DATABASE_SERVER { get; set; } = "";
        public string DATABASE_USER { get; set; } = "";
        public string DATABASE_PWD { get; set; } = "";
        public string DATABASE_DB { get; set; } = "";

        public CALBEVIK_JSON_DATABASE LOAD_DATABASE_FROM_JSON(string path)
        {
            return CALBEVIK_JSON.Load<CALBEVIK_JSON_DATABASE>(path);
        }
    }

    public class CALBEVIK_JSON_DATABASE2
    {
        public string DATABASE { get; set; } = "";

        public CALBEVIK_JSON_DATABASE2 LOAD_DATABASE2_FROM_JSON(string path)
        {
            return CALBEVIK_JSON.Load<CALBEVIK_JSON_DATABASE2>(path);
        }
    }

    public class CALBEVIK_JSON_HXST
    {
        public string MachineCode { get; set; }
        public string MachineName { get; set; }
        public string RegistrationCode { get; set; }
        public string ActivationCode { get; set; }
        public string DatabaseServer { get; set; }
        public string DatabasePwd { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabaseName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public void SAVE_HXST_TO_JSON(CALBEVIK_JSON_HXST obj, string path)
        {
            CALBEVIK_JSON.Save(obj, path);
        }
    }
}
