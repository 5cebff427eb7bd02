/*
 * Persists a Store as tab-indented XML using DataContractSerializer at one file path. Load returns
 * an empty Store when the file is absent. UpdateStoreFilePath moves the existing file to a new
 * location, replacing any file already there.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class StoreSerializer
    {
        private string _storeFilePath;
        private readonly DataContractSerializer _dataContractSerializer= new DataContractSerializer(typeof(Store));
        private readonly XmlWriterSettings _xmlWriterSettings = new XmlWriterSettings(){Indent = true, IndentChars="\t"};  
        public StoreSerializer(string storeFilePath)
        {
            _storeFilePath = storeFilePath;
        }

        public void Save(Store store)
        {
            // XmlWriter.Create replaces any existing file, so each Save rewrites the whole store.
            using(XmlWriter xmlWriter = XmlWriter.Create(_storeFilePath, _xmlWriterSettings))
                _dataContractSerializer.WriteObject(xmlWriter, store);
        }

        public Store Load()
        {
            if (!File.Exists(_storeFilePath))
                return new Store();

            using (FileStream fileStream = File.OpenRead(_storeFilePath))
                return (Store)_dataContractSerializer.ReadObject(fileStream);
        }

        public void UpdateStoreFilePath(string newStoreFilePath)
        {
            // Paths differing only in letter case count as the same, and nothing is moved.
            if (string.Equals(_storeFilePath, newStoreFilePath, StringComparison.OrdinalIgnoreCase))
                return;

            if (!File.Exists(_storeFilePath))
                throw new FileNotFoundException("not able to find" + _storeFilePath);

            // The target is deleted first because File.Move fails when the destination exists.
            if (File.Exists(newStoreFilePath))
                File.Delete(newStoreFilePath);

            File.Move(_storeFilePath,newStoreFilePath);
            _storeFilePath = newStoreFilePath;
        }
    }
}
