/// <summary>
/// Groups constant identifiers in nested static classes: a command set, a package and an image set
/// each get a GUID string, and integer ids sit beside the command set and image GUIDs.
/// </summary>
public static class Identifiers
{
    public static class CommandSetSymbol
    {
        public const string Guid = "7c598509-bfc4-4510-bf6e-8efa594ce487";

        public static class Ids
        {
            /// <summary>
            /// The group and command ids below all belong to the command set GUID above.
            /// </summary>
            public const int ToolsGroup = 4128;
            public const int ProjectGroup = 4129;
            public const int DashboardCommand = 256;
            public const int PublishCommand = 257;
        }
    }

    public static class PackageSymbol
    {
        public const string Guid = "a288cb22-2628-41ae-919e-e3415dc55383";
    }

    public static class guidImages
    {
        public const string Guid = "9af889a5-964e-4f0b-b972-1a5bdf9d3268";

        public static class Ids
        {
            public const int bmpPic1 = 1;
            public const int bmpPic2 = 2;
            public const int bmpPicSearch = 3;
            public const int bmpPicX = 4;
            public const int bmpPicArrows = 5;
        }
    }
}
