/*
 * Encrypts and decrypts whole text files with AES using one built-in key and IV, and uses that to
 * store the platform map configuration as JSON in the resource directory. encryptAndSaveToFile and
 * decryptAndReadContent build the key and IV the same way, so a file written by one is read back
 * by the other. PlatformMapConfig reads and writes the configuration only as a whole object and
 * turns any failure into null or false.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using Newtonsoft.Json;

namespace BelbeRio.Model.DataPersistence
{
    public class EncryptConfig
    {
        /// <summary>
        /// Changing this text or EncryptIv leaves every file written earlier unreadable, since
        /// decryption then throws or yields garbage.
        /// </summary>
        private static string EncryptKey = "<ENCRYPT_KEY>";
        private static string EncryptIv  = "<ENCRYPT_IV>";
        public static void encryptAndSaveToFile(string fileContent,string outputFilePath)
        {
            // 你的密钥和初始化向量  
            byte[] key = System.Text.Encoding.UTF8.GetBytes(EncryptKey);
            // UTF-8 bytes are cut or padded to 32, the AES-256 key length, so a string of any
            // length gives a key size Aes accepts.
            Array.Resize(ref key, 32);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(EncryptIv);
            // The IV must match the AES block size of 16 bytes.
            Array.Resize(ref iv, 16);

            // 创建AES加密器  
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // 如果输出文件已存在，则替换它  
                using (FileStream outputStream = new FileStream(outputFilePath, FileMode.Create))
                {
                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer flushes it and closes the CryptoStream, which
                            // writes the final padded block; all of this must finish before the
                            // file stream closes, which the nesting of these usings ensures.
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                // 写入加密数据  
                                streamWriter.Write(fileContent);
                            }
                        }
                    }   
                }
            }
        }

        /// <summary>
        /// Hands the text back through a ref parameter; a missing file, a file written with another
        /// key or damaged ciphertext throws, and the callers in this file catch that.
        /// </summary>
        public static void decryptAndReadContent(string inputFilePath, ref string fileContent)
        {
            // 你的密钥和初始化向量  
            byte[] key = System.Text.Encoding.UTF8.GetBytes(EncryptKey);
            Array.Resize(ref key, 32);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(EncryptIv);
            Array.Resize(ref iv, 16);

            // 创建AES解密器  
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;


                // 读取原始文件并解密  
                using (FileStream inputStream = new FileStream(inputFilePath, FileMode.Open))
                {
                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                // StreamReader decodes as UTF-8 by default, which matches what
                                // StreamWriter wrote.
                                fileContent = streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads and saves the platform map settings as one JSON object, with no partial update.
    /// </summary>
    public class PlatformMapConfig
    {
        private static string ConfigFileName = "PlatformMap.txt";

        private static string getConfigFilePath()
        {
            return ResourceFilePath.GetResourceFilePath() + ConfigFileName;
        }



        /// <summary>
        /// Returns null when the file is absent, cannot be decrypted or is not valid JSON; an empty
        /// decrypted text also gives null.
        /// </summary>
        public static PlatformMapConfigContent ReadConfig()
        {
            PlatformMapConfigContent retCfgContent = null;
            try
            {
                string resPath = getConfigFilePath();
                //解密
                string jsonStr = null;

                EncryptConfig.decryptAndReadContent(resPath, ref jsonStr);

                //封装
                retCfgContent = JsonConvert.DeserializeObject<PlatformMapConfigContent>(jsonStr);
            }
            catch (Exception)
            {
                return null;
            }
            
            return retCfgContent;
        }

        /// <summary>
        /// Overwrites the whole file; a null content serializes as the JSON literal null, which
        /// ReadConfig later reads back as null.
        /// </summary>
        public static bool SaveConfig(PlatformMapConfigContent content)
        {
            try
            {
                string jsonStr = JsonConvert.SerializeObject(content);
                EncryptConfig.encryptAndSaveToFile(jsonStr, getConfigFilePath());
            }
            catch (Exception)
            {
                return false;
            }           
            return true;
        }
    }
}
