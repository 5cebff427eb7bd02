/*
 * Reads and writes one store file as XML with DataContractSerializer, using NotificationStoreData
 * as the root. The file lives at the store path plus the store name. One static lock is shared by
 * all instances, so no two StoreSerializer calls read or write their files at the same time.
 */
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;

namespace Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations
{
    public struct StoreSettings
    {
        public string ArchiveStoreFileName;
        public string ActiveStoreFileName;
        public string StorePath;

        public StoreSettings(string archiveStoreFileName, string activeStoreFileName, string storePath)
        {
            ArchiveStoreFileName = archiveStoreFileName;
            ActiveStoreFileName = activeStoreFileName;
            StorePath = storePath;
        }
    }

    public interface IStoreSerializer
    {
        object DeserializeFromStore();
        void SerializeToStore(object data);
    }

    public class StoreSerializer : IStoreSerializer
    {
        private string _storeName;
        private string _storePath;
        /// <summary>
        /// The known types let the serializer handle the concrete Notification objects behind the
        /// IEnumerable&lt;INotification&gt; member.
        /// </summary>
        private List<Type> _knownTypes = new List<Type> {
            typeof(NotificationStoreData), typeof(INotification), typeof(IEnumerable<INotification>), typeof(Notification)
        };
        static private object _serializationFileLock = new object();

        public StoreSerializer(string storeName, string storePath)
        {
            _storeName = storeName;
            _storePath = storePath;
        }

        /// <summary>
        /// Returns null when the folder or the file is missing, while parse errors and I/O errors
        /// propagate. Passing true to ReadObject checks that the root element matches
        /// NotificationStoreData.
        /// </summary>
        public object DeserializeFromStore()
        {
          if (!Directory.Exists(_storePath)) return null;

          string dataFilePath = Path.Combine(_storePath, _storeName);
          if (File.Exists(dataFilePath))
          {
             object store;
             lock (_serializationFileLock)
             {
                using (FileStream fs = File.Open(dataFilePath, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(fs))
                {
                  DataContractSerializer deserializer = new DataContractSerializer(
                    typeof(NotificationStoreData), _knownTypes);
                  store = deserializer.ReadObject(reader, true);
                }
             }
             return store;
           }
           return null;
        }
        /// <summary>
        /// CreateDirectory creates any missing folders and does nothing if they already exist.
        /// FileMode.Create overwrites an existing file, starting it from empty.
        /// </summary>
        public void SerializeToStore(object data)
        {
          Directory.CreateDirectory(_storePath);
          string dataFilePath = Path.Combine(_storePath, _storeName);
          lock (_serializationFileLock)
          {
            using (FileStream fs = File.Open(dataFilePath, FileMode.Create, FileAccess.Write))
            {
              DataContractSerializer serializerSettings = new DataContractSerializer(
                typeof(NotificationStoreData), _knownTypes);
              serializerSettings.WriteObject(fs, data);
            }
          }
        }
    }
}
