/*
 * Wraps Microsoft.Win32 registry access in static helpers that test, read, create, count and
 * delete keys and values under a root chosen through the NorvaLorTypeOfRegistryBase enum. Each
 * public method first checks its string arguments. It then maps the enum to a root through one of
 * two private switches, opens the subkey and logs through TraceLog.Logger. Exceptions raised
 * inside its try block are logged and come back as false, null or 0. ExistKeyRegister and
 * ReadRegisterEntry open the hive with an explicit RegistryView, while the rest use the static
 * roots of the Registry class. The delete helpers call ExistKeyRegister first, and
 * CreateRegisterEntry calls ReadRegisterEntry to check what it wrote.
 */
namespace PrivoNia.Utils
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Microsoft.Win32;
    using PrivoNia.Logger;

    /// <summary>
    /// The registry type
    /// </summary>
    public enum NorvaLorTypeOfRegistryBase
    {
        /// <summary>
        /// The values are fixed at 0 to 4. Both private switches map each of them, and any other
        /// integer cast to this enum falls back to the local machine root in both.
        /// </summary>
        HKeyClassesRoot = 0,
        HKeyCurrentUser = 1,
        HKeyLocalMachine = 2,
        HKeyUsers = 3,
        HKeyCurrentConfig = 4
    }

    /// <summary>
    /// Helper methods for reading and modifying the registry.
    /// </summary>
    public static class PrivoNiaModifyRegistry
    {
        /// <summary>
        /// Verifies if an especific Key exist in the register
        /// </summary>
        /// <param name="keyPath">keyPath where store the key. For example "SOFTWARE\Microsoft\Windows" </param>
        /// <param name="registryView"> for 32 then registryView equal RegistryView.Registry32, for 64 then registryView equal RegistryView.Registry64, by default registryView is equal to RegistryView.Registry32</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>the value exist: True or False</returns>
        public static bool ExistKeyRegister(string keyPath, RegistryView registryView = RegistryView.Registry32, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            // Stays false unless the subkey opens. So false covers a missing key, an empty path
            // and a caught exception alike.
            bool returnValue = false;
            // Declared outside the try so that the finally block can release the hive handle
            // opened below.
            RegistryKey baseMachine = null;

            if (!string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    // The enum is first turned into a RegistryHive because OpenBaseKey takes a
                    // hive plus a view. With the Registry32 default, a 64-bit Windows redirects
                    // HKLM\SOFTWARE paths to the 32-bit WOW6432Node branch.
                    RegistryHive typeRegistry = GetRegistryHiveKey(baseKey);
                    baseMachine = RegistryKey.OpenBaseKey(typeRegistry, registryView);
                    // Opened read-only. OpenSubKey returns null rather than throwing when the path
                    // does not exist.
                    RegistryKey keySoft = baseMachine.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // The key is needed only to prove that it exists, so it is released at
                        // once.
                        keySoft.Dispose();
                        returnValue = true;
                        TraceLog.Logger.Info("PrivoNiaModifyRegistry.ReadKeyRegister: This reg key " + keyPath + "  Exist.");
                    }
                    else
                    {
                        TraceLog.Logger.Debug("PrivoNiaModifyRegistry.ReadKeyRegister: This reg key " + keyPath + "  does not Exist.");
                    }
                }
                catch (Exception ex)
                {
                    // Access-denied and similar errors land here and leave the result false.
                    // keyPath is known to be non-empty at this point.
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.ReadKeyRegister:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
                finally
                {
                    // Releases the base key on both the success path and the failure path.
                    baseMachine.Dispose();
                }
            }
            else
            {
                // With a null or empty path the registry is never touched and the result is false.
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.ReadKeyRegister: Some parameter is NULL or Empty");
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the registry key.
        /// </summary>
        /// <param name="keyPath">key path.</param>
        /// <param name="baseKey">base key.</param>
        /// <returns>Key register</returns>
        public static RegistryKey GetKeyRegister(string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            RegistryKey returnValue = null;
            if (!string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    // Uses the static root from the Registry class, so the process's default view
                    // applies. Unlike ExistKeyRegister, no view can be chosen here.
                    RegistryKey keyResult = GetRegistryBaseKey(baseKey);
                    // Opened read-only. Callers cannot write through the returned key.
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // The key is handed back still open. The caller owns it and must Dispose
                        // it. A null result means a missing key, an empty path or an exception.
                        returnValue = keySoft;
                        TraceLog.Logger.Info("PrivoNiaModifyRegistry.GetKeyRegister: This reg key " + keyPath + "  Exist.");
                    }
                    else
                    {
                        TraceLog.Logger.Debug("PrivoNiaModifyRegistry.GetKeyRegister: This reg key " + keyPath + "  does not Exist.");
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.GetKeyRegister:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.GetKeyRegister: Some parameter is NULL or Empty");
            }

            return returnValue;
        }

        /// <summary>
        /// Verifies if an especific reg key entry (string) exist in the register.
        /// </summary>
        /// <param name="entryName">The entry name. For example "PrinterType"</param>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>the value exist: True or False</returns>
        public static bool ExistRegisterEntry(string entryName, string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            bool returnValue = false;

            // Both the value name and the key path are required. If either is missing, the result
            // is false.
            if (!string.IsNullOrEmpty(entryName) && !string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    RegistryKey keyResult = GetRegistryBaseKey(baseKey);
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // GetValue returns null when the named value is absent. A value that
                        // exists with an empty string still counts as found, because it is not
                        // null.
                        object value = keySoft.GetValue(entryName);
                        // Only the fetched object is needed after this point, so the key is
                        // released before the null test.
                        keySoft.Dispose();
                        if (value != null)
                        {
                            TraceLog.Logger.Debug("PrivoNiaModifyRegistry.existRegisterEntry: This reg key entry " + keyPath + "  has been FOUND.");
                            returnValue = true;
                        }
                    }
                    else
                    {
                        // A missing key gives false just as a missing value does, so callers
                        // cannot tell the two apart from the result.
                        TraceLog.Logger.Error("PrivoNiaModifyRegistry.existRegisterEntry: This reg key " + keyPath + "  DOES NOT EXIST.");
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.existRegisterEntry:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.existRegisterEntry: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Read a entry register
        /// </summary>
        /// <param name="entryName">The entry name. For example "PrinterType"</param>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <param name="registryView">for 32 then registryView equal RegistryView.Registry32, for 64 then registryView equal RegistryView.Registry64, by default registryView is equal to RegistryView.Registry32</param>
        /// <returns>entry value</returns>
        public static object ReadRegisterEntry(string entryName, string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine, RegistryView registryView = RegistryView.Registry32)
        {
            // Null is the single answer for bad arguments, a missing key, a missing value or a
            // caught exception.
            object returnValue = null;
            RegistryKey baseMachine = null;

            if (!string.IsNullOrEmpty(entryName) && !string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    // The view is honoured here. CreateRegisterEntry calls this method with
                    // RegistryView.Default to read back what it wrote.
                    RegistryHive typeRegistry = GetRegistryHiveKey(baseKey);
                    baseMachine = RegistryKey.OpenBaseKey(typeRegistry, registryView);
                    RegistryKey keySoft = baseMachine.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // The runtime type of the returned object follows the stored kind, for
                        // example an int for a DWORD and a string for a string value.
                        returnValue = keySoft.GetValue(entryName);
                        keySoft.Dispose();
                        TraceLog.Logger.Debug("PrivoNiaModifyRegistry.ReadRegisterEntry: This reg key " + keyPath + "  has been FOUND.");
                    }
                    else
                    {
                        TraceLog.Logger.Error("PrivoNiaModifyRegistry.ReadRegisterEntry: This reg key " + keyPath + "  DOES NOT EXIST.");
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.ReadRegisterEntry:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
                finally
                {
                    // Releases the hive handle opened by OpenBaseKey whatever happened in the try.
                    baseMachine.Dispose();
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.ReadRegisterEntry: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Create a new key register
        /// </summary>
        /// <param name="keyName">Name of the key. For example "firmwarever"</param>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>True / False</returns>
        public static bool CreateKeyRegister(string keyName, string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            bool returnValue = false;
            // Static roots from the Registry class, so this key is not disposed here.
            RegistryKey keyResult = GetRegistryBaseKey(baseKey);

            if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    // Opened writable because CreateSubKey below adds a child under it.
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath, true);

                    if (keySoft == null)
                    {
                        // Creates every missing level of keyPath and returns a writable key. For
                        // example, with only SOFTWARE present, "SOFTWARE\A\B" creates both A and
                        // B.
                        keySoft = keyResult.CreateSubKey(keyPath);
                    }

                    if (keySoft != null)
                    {
                        // CreateSubKey opens an existing child instead of failing. An
                        // already-present keyName therefore also yields true.
                        RegistryKey k = keySoft.CreateSubKey(keyName);
                        keySoft.Dispose();
                        if (k != null)
                        {
                            k.Dispose();
                            returnValue = true;
                            TraceLog.Logger.Debug("PrivoNiaModifyRegistry.CreateKeyRegister: This reg key " + keyPath + "\\" + keyName + "  has been created.");
                        }
                        else
                        {
                            // Reached only if CreateSubKey returned null. The parent is already
                            // released at this point.
                            TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateKeyRegister: This reg key " + keyPath + "\\" + keyName + "  has NOT been created.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateKeyRegister:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateKeyRegister: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the register entry.
        /// </summary>
        /// <param name="entryName">Name of the entry. For example "PrinterType"</param>
        /// <param name="entryValue">The entry value. For example "Plotter"</param>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="valueType">Type of the value. RegistryValueKind.String</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>the value exist: True or False </returns>
        public static bool CreateRegisterEntry(string entryName, object entryValue, string keyPath, RegistryValueKind valueType = RegistryValueKind.Unknown, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            bool returnValue = false;
            // Resolved before the argument check. A static root needs no release.
            RegistryKey keyResult = GetRegistryBaseKey(baseKey);

            // A null value is rejected along with empty names, and nothing is written.
            if (!string.IsNullOrEmpty(entryName) && !string.IsNullOrEmpty(keyPath) && entryValue != null)
            {
                try
                {
                    // The key must already exist. This method creates only the value, not the
                    // path. CreateKeyRegister is the one that builds missing keys.
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath, true);
                    if (keySoft != null)
                    {
                        // With the Unknown default, SetValue infers the kind from the object, for
                        // example an int becomes a DWORD and a string becomes a string value. Any
                        // other kind is passed through explicitly.
                        if (valueType.Equals(RegistryValueKind.Unknown))
                        {
                            keySoft.SetValue(entryName, entryValue);
                        }
                        else
                        {
                            keySoft.SetValue(entryName, entryValue, valueType);
                        }

                        keySoft.Dispose();

                        // The write is confirmed by reading it back. True is returned only when
                        // the read value is non-null and Equals the given one. For example,
                        // writing the int 5 reads back a boxed 5, which compares equal.
                        object written = ReadRegisterEntry(entryName, keyPath, baseKey, RegistryView.Default);
                        if (written != null && written.Equals(entryValue))
                        {
                            returnValue = true;
                        }
                    }
                    else
                    {
                        TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateRegisterEntry: This reg key " + keyPath + "  does not Exist.");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing or reading back leaves the result false.
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateRegisterEntry:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.CreateRegisterEntry: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Count register key entries
        /// </summary>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>number of entries</returns>
        public static int CountRegistryKeyEntries(string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            // A missing key, an empty path or an exception also yields 0, so zero does not show
            // that the key exists.
            int returnValue = 0;

            if (!string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    RegistryKey keyResult = GetRegistryBaseKey(baseKey);
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // ValueCount counts only the values held directly in this key, not those
                        // in its subkeys.
                        returnValue = keySoft.ValueCount;
                        keySoft.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.countRegistryKeyValues:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Count register son keys.
        /// </summary>
        /// <param name="keyPath">The key path. For Example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>number of son keys</returns>
        public static int CountRegistrySonKeys(string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            int returnValue = 0;

            if (!string.IsNullOrEmpty(keyPath))
            {
                try
                {
                    RegistryKey keyResult = GetRegistryBaseKey(baseKey);
                    RegistryKey keySoft = keyResult.OpenSubKey(keyPath);
                    if (keySoft != null)
                    {
                        // SubKeyCount counts only the immediate children. For example, with A\B\C
                        // present, opening A gives 1.
                        returnValue = keySoft.SubKeyCount;
                        keySoft.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.countRegistrySubKeys:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the key register without sub keys
        /// </summary>
        /// <param name="keyName">The name of the key. For example "lproj"</param>
        /// <param name="keyPath">The key path.For example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>true is the value was deleted. false in any other case</returns>
        public static bool DeleteKeyRegister(string keyName, string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            bool returnValue = false;
            RegistryKey keyResult = GetRegistryBaseKey(baseKey);

            if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(keyPath))
            {
                // Joins parent and child, for example "SOFTWARE\Microsoft\Windows" with "lproj"
                // gives "SOFTWARE\Microsoft\Windows\lproj".
                string path = keyPath + "\\" + keyName;

                // The existence test uses RegistryView.Default under the same root and runs
                // outside the try. A missing key is logged and returns false without any delete
                // attempt.
                if (ExistKeyRegister(path, RegistryView.Default, baseKey))
                {
                    try
                    {
                        // The parent is opened writable because DeleteSubKey needs write access on
                        // the parent key.
                        RegistryKey keySoft = keyResult.OpenSubKey(keyPath, true);
                        if (keySoft != null)
                        {
                            // DeleteSubKey throws InvalidOperationException when the child still
                            // has subkeys. That exception is caught below and leaves false, so
                            // only leaf keys are removed.
                            keySoft.DeleteSubKey(keyName);
                            keySoft.Dispose();
                            returnValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyRegister:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                    }
                }
                else
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyRegister:The key especified does not exist " + keyPath + "\\" + keyName);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyRegister: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the key tree register including sub keys.
        /// </summary>
        /// <param name="keyName">The name of the key. For example "lproj"</param>
        /// <param name="keyPath">The key path.For example "SOFTWARE\Microsoft\Windows"</param>
        /// <param name="baseKey">The base key. By default HKeyLocalMachine.</param>
        /// <returns>true is the value was deleted. false in any other case</returns>
        public static bool DeleteKeyTreeRegister(string keyName, string keyPath, NorvaLorTypeOfRegistryBase baseKey = NorvaLorTypeOfRegistryBase.HKeyLocalMachine)
        {
            bool returnValue = false;
            // Static root from the Registry class, which needs no release.
            RegistryKey keyResult = GetRegistryBaseKey(baseKey);

            if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(keyPath))
            {
                string path = keyPath + "\\" + keyName;

                // The same pre-check as in DeleteKeyRegister. A missing target logs an error and
                // returns false.
                if (ExistKeyRegister(path, RegistryView.Default, baseKey))
                {
                    try
                    {
                        // Write access on the parent is needed to remove the child tree.
                        RegistryKey keySoft = keyResult.OpenSubKey(keyPath, true);
                        if (keySoft != null)
                        {
                            // Removes the named key together with every descendant key and value,
                            // so a non-empty key is removed as well.
                            keySoft.DeleteSubKeyTree(keyName);
                            keySoft.Dispose();
                            returnValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyTreeRegister:EXCEPTION Reading registry " + keyPath.ToUpper(CultureInfo.InvariantCulture) + "---> Msg: " + ex.Message);
                    }
                }
                else
                {
                    TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyTreeRegister:The key especified does not exist " + keyPath + "\\" + keyName);
                }
            }
            else
            {
                TraceLog.Logger.Error("PrivoNiaModifyRegistry.DeleteKeyTreeRegister: Some parameter is NULL");
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the registry base key.
        /// </summary>
        /// <param name="baseKey">base key.</param>
        /// <returns>RegisterKey</returns>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pelnodex, Reviewed. It is OK")]
        private static RegistryKey GetRegistryBaseKey(NorvaLorTypeOfRegistryBase baseKey)
        {
            // Starts as the local machine root, so a value outside the enum, for example one cast
            // from 7, resolves to Registry.LocalMachine.
            RegistryKey returnValue = Registry.LocalMachine;
            switch (baseKey)
            {
                case NorvaLorTypeOfRegistryBase.HKeyClassesRoot:
                    returnValue = Registry.ClassesRoot;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyCurrentConfig:
                    returnValue = Registry.CurrentConfig;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyCurrentUser:
                    returnValue = Registry.CurrentUser;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyLocalMachine:
                    returnValue = Registry.LocalMachine;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyUsers:
                    returnValue = Registry.Users;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the registry hive key.
        /// </summary>
        /// <param name="baseKey">base key.</param>
        /// <returns>RegistryHive</returns>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pelnodex, Reviewed. It is OK")]
        private static RegistryHive GetRegistryHiveKey(NorvaLorTypeOfRegistryBase baseKey)
        {
            // Mirrors GetRegistryBaseKey but yields a RegistryHive for OpenBaseKey. Both switches
            // must stay in step whenever the enum changes, or the view-aware and default-view
            // helpers will open different roots.
            var returnValue = RegistryHive.LocalMachine;
            switch (baseKey)
            {
                case NorvaLorTypeOfRegistryBase.HKeyClassesRoot:
                    returnValue = RegistryHive.ClassesRoot;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyCurrentConfig:
                    returnValue = RegistryHive.CurrentConfig;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyCurrentUser:
                    returnValue = RegistryHive.CurrentUser;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyLocalMachine:
                    returnValue = RegistryHive.LocalMachine;
                    break;
                case NorvaLorTypeOfRegistryBase.HKeyUsers:
                    returnValue = RegistryHive.Users;
                    break;
            }

            return returnValue;
        }
    }
}
