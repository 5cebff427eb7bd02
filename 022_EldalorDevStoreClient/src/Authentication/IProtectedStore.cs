namespace Eldalor.DevStore.Client.Authentication
{
    /// <summary>
    /// Represents a generic store that protects its contents.
    /// </summary>
    internal interface IProtectedStore
    {
        /// <summary>Retrieves the stored contents.</summary>
        /// <returns>The decrypted stored contents.</returns>
        string Retrieve();

        /// <summary>Stores the specified data.</summary>
        /// <param name="data">The data to protect and store.</param>
        void Store(string data);

        /// <summary>Deletes the stored contents.</summary>
        void Clear();
    }
}
