namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// The client's own settings, kept by the settings manager.
    /// </summary>
    interface ICoreSettings
    {
    }
}
