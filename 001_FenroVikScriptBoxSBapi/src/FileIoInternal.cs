/*
 * Loads XML configuration files from a folder under the application startup path into the
 * program's caches, checks the license data read from them, reads script text and runs a list of
 * scripts. LoadXmlFile reads a file node by node, remembers the last element name, and handles
 * each text node according to fileType. One type fills CacheAssemblyUsingFile; another sets the
 * serial number and hash key and then, on a date element, runs VerifyLicenseString; a third stores
 * key-value pairs in CacheScriptBoxSetting. The Hash class turns a serial number into a Base64
 * SHA-256 value that VerifyHash compares with the stored key, clearing the serial number on a
 * mismatch.
 */
using System;
using System.IO;
using System.Xml;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace FenroVik.ScriptBox.SBapi
{
	using y = StringTable;

    /// <summary>
    /// Handler for File and folder functions
    /// </summary>
    public static class FileIoInternal
    {
        /// <summary>
        /// Sets CacheApplication.License to AppLicenseConstant only when both strings pass
        /// CheckString with 30, the serial number hashes to HashKey, and CheckLicenseDates accepts
        /// the pair.
        /// </summary>
        private static void VerifyLicenseString (string compileDate, string aLicenseDate)
        {
            if (Validation.CheckString (compileDate, 30))
            {
                if (Validation.CheckString (aLicenseDate, 30))
                {
                    if (Hash.VerifyHash (CacheApplication.SerialNumber, CacheApplication.HashKey))
                    {
                        if (Validation.CheckLicenseDates (compileDate, aLicenseDate))
                            CacheApplication.License = CacheApplication.AppLicenseConstant;
                    }
                }
            }

            // Cleared whether or not the checks passed, so a second call finds an empty key, and
            // VerifyHash then returns false.
            CacheApplication.HashKey = string.Empty;
            CacheApplication.AppCompileDate = string.Empty;
        } // END VerifyLicenseString

        public static void LoadXmlFile(string fileName, string fileType)
        {
            string path = string.Empty;
            string xmlValue = string.Empty;
            string currentElement = string.Empty;
            string globalCachepath = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(fileType))
                    return;

                // A missing file is reported to CacheMessage and the method returns without
                // loading anything.
                path = Application.StartupPath + y.y (-2123330658) + fileName;
                if (!File.Exists(path))
                {

                    CacheMessage.Add(y.y (-2123330514) + fileName, true);
                    return;
                }

                using (XmlTextReader xmlReader = new XmlTextReader(path))
                {
                    // A null resolver stops the reader from fetching external DTDs or entities
                    // that the file refers to.
                    xmlReader.XmlResolver = null;

                    CacheMessage.Add(y.y (-2123331468) + fileName, false);

                    while (xmlReader.Read())
                    {
                        xmlValue = xmlReader.Value;

                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // End tags do not clear this, so text that follows a nested
                                // closing tag is credited to the last opened element.
                                currentElement = xmlReader.Name;
                                break;
                            case XmlNodeType.Text:
                                if (fileType == y.y (-2123331480))
                                {
                                    // Element names are compared after lowercasing with the
                                    // current culture.
                                    if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331495))
                                        CacheAssemblyUsingFile.Add(xmlValue);
                                }
                                else
                                {
                                    if (fileType == y.y (-2123331514))
                                    {
                                        if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331532))
                                        {
                                            CacheApplication.SerialNumber = xmlValue;
                                        }
                                        else
                                        {
                                            if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331543))
                                            {
                                                CacheApplication.HashKey = xmlValue;
                                            }
                                            else
                                                if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331565))
                                            {
                                                // Both the element text and the value already held
                                                // in AppCompileDate are decrypted, so AppCompileDate
                                                // must be set before the load, and the serial-number
                                                // and hash-key elements must come earlier in the
                                                // file or VerifyHash sees empty values.
                                                string aCompileDate = Crypto.DecryptString(xmlValue);
                                                string aLicenseDate = Crypto.DecryptString(CacheApplication.AppCompileDate);
                                                VerifyLicenseString(aCompileDate, aLicenseDate);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (fileType == y.y (-2123330065))
                                        {
                                            // Settings are read as pairs: one element's text is
                                            // kept as the key, and each later value element is
                                            // stored under it until another key appears. A value
                                            // that comes before any key is stored under an empty
                                            // key.
                                            if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331556))
                                                globalCachepath = xmlValue;
                                            else
                                                if (currentElement.ToLower(System.Globalization.CultureInfo.CurrentCulture) == y.y (-2123331575))
                                                    CacheScriptBoxSetting.Add(globalCachepath, xmlValue);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse or I/O exception ends the load, and entries cached before it stay in
                // place.
                FileIO.SystemExceptionLog(y.y (-2123331339), ex);
            }
        }

        public static string LoadScript(string theFile)
        {
            string fileContents = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(theFile))
                    return fileContents;

                // Opened read-only; StreamReader detects the encoding from a byte-order mark and
                // otherwise uses UTF-8.
                using (FileStream file = new FileStream(theFile, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(file))
                    {
                        fileContents = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and return an empty string, the same result as an empty file
                // or an empty name.
                FileIO.SystemExceptionLog(y.y (-2123331372), ex);
            }

            return fileContents;
        } // END LoadScript

        public static void ProcessFiles(string[] theFiles)
        {
            foreach (string fileName in theFiles)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    // Only the file name is passed, so any directory in the entry is dropped. A
                    // failed run adds one message, and the following message is added for every
                    // non-empty entry either way.
                    if (!SB_Script.RunScript(Path.GetFileName(fileName), 0, y.y (-2123331404)))
                    {
                        CacheMessage.Add(y.y (-2123331424) + fileName, true);
                    }

                    CacheMessage.Add(y.y (-2123331425) + Path.GetFullPath(fileName), false);
                }
            } // END foreach
        } // END ProcessFiles
    } // END class


    /// <summary>
    /// Handler for Hash related functions
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// Null or empty input gives an empty string; otherwise the serial is wrapped between two
        /// table strings, encoded as UTF-8 and hashed with SHA-256, and the 32-byte digest is
        /// returned as a 44-character Base64 string.
        /// </summary>
        public static string ComputeHash(string serialNumber)
        {
            string hash = string.Empty;

            if (!string.IsNullOrEmpty(serialNumber))
            {
                using (HashAlgorithm hashAlgorithm = new SHA256Managed())
                {
                    serialNumber = y.y (-2123328058) + serialNumber + y.y (-2123328075);
                    byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(serialNumber);
                    byte[] resultBytes = hashAlgorithm.ComputeHash(dataBytes);
                    hash = Convert.ToBase64String(resultBytes);
                }
            }

            return hash;
        } // END ComputeHash

        /// <summary>
        /// Compares ComputeHash(serialNumber) with key by exact ordinal equality. A mismatch also
        /// clears CacheApplication.SerialNumber, while empty arguments return false without
        /// clearing anything.
        /// </summary>
        public static bool VerifyHash(string serialNumber, string key)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(serialNumber) && (!string.IsNullOrEmpty(key)))
            {
                string hash = ComputeHash(serialNumber);
                if (hash == key)
                {
                    result = true;
                }
                else
                {
                    CacheApplication.SerialNumber = string.Empty;
                }
            } // Check for null or empty string
            return result;
        }
    }
}
