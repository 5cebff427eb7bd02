/*
 * Keeps a single string per Windows user and assembly, encrypted with DPAPI under the current
 * user's key plus a fixed entropy, in one isolated-storage file. Store encodes the text as UTF-16,
 * encrypts it and overwrites the file; Retrieve reads, decrypts and decodes it; Clear deletes it.
 * All three share the same file name and entropy, so a value only comes back if both match what
 * Store used. Exceptions inside each public method are traced and swallowed, so callers see a
 * no-op or a null result instead.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;

namespace Eldalor.DevStore.Client.Authentication
{
    ///
    /// <summary>
    /// Simple store for sensitive data that cannot be distributed/delivered by the silent service.
    /// </summary>
    ///
    [Clide.CommonComposition.Component(IsSingleton = true)]
    internal sealed class ProtectedStore : IProtectedStore
    {
        //Entropy Key (ekey), it may be any value but it must remain the same in order to retrieve stored information.
        private static readonly byte[] ekey = Encoding.Unicode.GetBytes("ENTROPY_KEY_PLACEHOLDER");
        /// <summary>
        /// Fixed file name shared by Store, Retrieve and Clear; changing it orphans any value
        /// already stored.
        /// </summary>
        private const string FileName = "99BC6BDC-252C-4BD9-9BBA-F7FF3CE935A1";

        private static readonly ITraceSource tracer = Tracer.GetSourceFor<ProtectedStore>();

        ///
        /// <summary>
        /// Encrypts and stores data.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">Data is null.</exception>
        public void Store(string data)
        {
            try
            {
                var dataBytes = Encoding.Unicode.GetBytes(data);

                var encryptedData = Encrypt(dataBytes);

                // The store is scoped to the current user and this assembly's identity, so another
                // user or assembly sees a different file.
                var store = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Create truncates an existing file, so a shorter new ciphertext never
                // leaves bytes of the old one behind.
                using (var fileStream = store.OpenFile(FileName, FileMode.Create))
                {
                    fileStream.Write(encryptedData, 0, encryptedData.Length);
                }
            }
            catch (Exception ex)
            {
                tracer.TraceError(ex, "Storing protected data in isolated storage failed.");
            }
        }

        ///
        /// <summary>
        /// Decrypts and returns data.
        /// </summary>
        ///
        public string Retrieve()
        {
            try
            {
                var store = IsolatedStorageFile.GetUserStoreForAssembly();
                // With no file yet, control falls through to the final return and the result is
                // null.
                if (store.FileExists(FileName))
                {
                    byte[] encryptedData;
                    using (var fileStream = store.OpenFile(FileName, FileMode.Open))
                    {
                        // The buffer is sized to the whole file, because the file holds exactly
                        // one ciphertext blob.
                        encryptedData = new byte[fileStream.Length];
                        fileStream.Read(encryptedData, 0, encryptedData.Length);
                    }

                    // Decrypt yields null on any unprotect failure, which also ends in a null
                    // result.
                    var dataBytes = Decrypt(encryptedData);
                    if (dataBytes != null)
                    {
                        return Encoding.Unicode.GetString(dataBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                tracer.TraceError(ex, "Retrieving protected data in isolated storage failed.");
            }

            // Null covers three cases: nothing stored, undecryptable data, or an exception that
            // was traced above.
            return null;
        }

        ///
        /// <summary>
        /// Deletes data stored in protected store.
        /// </summary>
        ///
        public void Clear()
        {
            try
            {
                var store = IsolatedStorageFile.GetUserStoreForAssembly();
                if (store.FileExists(FileName))
                {
                    store.DeleteFile(FileName);
                }
            }
            catch (Exception ex)
            {
                tracer.TraceError(ex, "Clearing protected data in isolated storage failed.");
            }
        }

        /// 
        /// <summary>
        ///  Encrypt data using per-user-account encryption.
        /// </summary>
        /// 
        private static byte[] Encrypt(byte[] data)
        {
            // The same entropy must be passed to Unprotect, or decryption of this blob fails.
            return ProtectedData.Protect(data, ekey, DataProtectionScope.CurrentUser);
        }

        /// 
        /// <summary>
        /// Decrypt data using per-user-account encryption.
        /// </summary>
        /// 
        private static byte[] Decrypt(byte[] encryptedData)
        {
            try
            {
                return ProtectedData.Unprotect(encryptedData, ekey, DataProtectionScope.CurrentUser);
            }
            catch
            {
                // Any failure, such as data protected by another user or with other entropy, is
                // reported as null instead of an exception.
                return null;
            }
        }
    }
}
