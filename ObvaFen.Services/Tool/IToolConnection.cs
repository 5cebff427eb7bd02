namespace ObvaFen.Services.Tool
{
    /// <summary>
    /// How a tool is connected to the host.
    /// </summary>
    public interface IToolConnection
    {
        string Description { get; }

        ToolConnectionLinkType GetToolConnectionLinkType();

        string GetToolConnectionLinkTypeAsString();

        string GetToolConnectionTypeAsString();
    }

    public enum ToolConnectionLinkType
    {
        LINK_USB,
        LINK_PORT,
        LINK_IP,
        LINK_OTHER,
        Serial = LINK_PORT,
        Ip = LINK_IP
    }
}
