// Stand-in for the fingerprint service's COM library (TFPUWBFClientLib): the service's stored data
// (enrolled fingers, settings, saved web sites, a hash of the Windows password), kept in one small
// file under the user's application-data folder so that it lasts from one start to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace TFPUWBFClientLib
{
    [DataContract]
    internal class WebField
    {
        [DataMember] public string Id = string.Empty;
        [DataMember] public string Name = string.Empty;
        [DataMember] public string Type = string.Empty;
        [DataMember] public string Value = string.Empty;
    }

    [DataContract]
    internal class WebSite
    {
        [DataMember] public int Index;
        [DataMember] public string FormId = string.Empty;
        [DataMember] public string FormName = string.Empty;
        [DataMember] public string Url = string.Empty;
        [DataMember] public string WebName = string.Empty;
        [DataMember] public List<WebField> Fields = new List<WebField>();
    }

    [DataContract]
    internal class StoreData
    {
        /// <summary>
        /// "domain\user" to the finger numbers enrolled.
        /// </summary>
        [DataMember] public Dictionary<string, List<int>> Fingers = new Dictionary<string, List<int>>();
        [DataMember] public uint EverEnrolled;
        [DataMember] public _MainSetting MainSetting = new _MainSetting { m_EnrollWizard = 1, m_AutoPasswordBrow = 1 };
        [DataMember] public bool AutoInput = true;
        [DataMember] public bool Notify;
        [DataMember] public List<WebSite> Sites = new List<WebSite>();
        /// <summary>
        /// Null until a Windows password is set.
        /// </summary>
        [DataMember] public string WindowsPasswordHash;
    }

    internal static class Store
    {
        private static readonly object sync = new object();
        private static StoreData data;
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(StoreData));

        /// <summary>
        /// The file the stored data lives in.
        /// </summary>
        internal static string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TFPUWBFClientLib", "store.xml");

        /// <summary>
        /// Whether the Windows password was given in this run: the service needs it to keep a
        /// finger's credential. Memory only, so each start must give it again.
        /// </summary>
        internal static bool PasswordGiven;

        internal static StoreData Data
        {
            get
            {
                lock (sync)
                {
                    return data ?? (data = Read(FilePath) ?? new StoreData());
                }
            }
        }

        internal static void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                Write(FilePath, Data);
            }
        }

        internal static StoreData Read(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (StoreData)Serializer.ReadObject(stream);
            }
        }

        internal static void Write(string path, StoreData value)
        {
            using (FileStream stream = File.Create(path))
            {
                Serializer.WriteObject(stream, value);
            }
        }

        internal static StoreData Clone(StoreData value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (StoreData)Serializer.ReadObject(stream);
            }
        }

        internal static string CurrentUser
        {
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        internal static List<int> FingersOf(string domainUser)
        {
            List<int> fingers;
            if (!Data.Fingers.TryGetValue(domainUser, out fingers))
            {
                fingers = new List<int>();
                Data.Fingers[domainUser] = fingers;
            }
            return fingers;
        }

        /// <summary>
        /// Writes the fingers into a caller's buffer of <paramref name="slots"/> ints, zeros after
        /// the last one.
        /// </summary>
        internal static void WriteSlots(IntPtr buffer, List<int> fingers, uint slots)
        {
            int[] values = new int[slots];
            for (int i = 0; i < fingers.Count && i < slots; i++)
            {
                values[i] = fingers[i];
            }
            Marshal.Copy(values, 0, buffer, values.Length);
        }

        internal static int[] ReadInts(IntPtr buffer, uint count)
        {
            int[] values = new int[count];
            Marshal.Copy(buffer, values, 0, values.Length);
            return values;
        }

        internal static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }

        /// <summary>
        /// Errors come as COM errors whose message ends with the HRESULT, as the service's do.
        /// </summary>
        internal static COMException Error(uint hresult)
        {
            return new COMException("Exception from HRESULT: 0x" + hresult.ToString("X8"), unchecked((int)hresult));
        }
    }
}
