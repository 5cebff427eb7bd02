namespace Eldalor.DevStore.Client
{
    using System.Globalization;
    using Eldalor.DevStore.Client.Properties;

    /// <summary>
    /// The client's messages, grouped by the class that shows them; read from the resources.
    /// </summary>
    internal static class Strings
    {
        static string Get(string name)
        {
            return Resources.ResourceManager.GetString(name, Resources.Culture);
        }

        public static class Eula
        {
            public static string NewVersionAvailable { get { return Get("Eula_NewVersionAvailable"); } }

            public static string FailedToAcceptEula(object message)
            {
                return string.Format(CultureInfo.CurrentCulture, Get("Eula_FailedToAcceptEula"), message);
            }
        }

        public static class OfflineTreeNode
        {
            public static string Name { get { return Get("OfflineTreeNode_Name"); } }
        }

        public static class UnavailableTreeNode
        {
            public static string Name { get { return Get("UnavailableTreeNode_Name"); } }

            public static string Retry { get { return Get("UnavailableTreeNode_Retry"); } }
        }

        public static class PublishDialogViewModel
        {
            public static string AuthenticationRequired { get { return Get("PublishDialogViewModel_AuthenticationRequired"); } }

            public static string SelectedProjectNoVsix { get { return Get("PublishDialogViewModel_SelectedProjectNoVsix"); } }

            public static string Uploading { get { return Get("PublishDialogViewModel_Uploading"); } }

            public static string Failed { get { return Get("PublishDialogViewModel_Failed"); } }

            public static string Success { get { return Get("PublishDialogViewModel_Success"); } }
        }
    }
}
