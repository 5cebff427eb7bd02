/*
 * Holds uint command identifiers for the live watch tool window and its toolbar; because the
 * values are hexadecimal, 0x110 follows 0x109.
 */
namespace DalmeRio.LiveWatch
{
    internal static class PkgCmdIDList
    {
      public const uint cmdidLiveWatchTool = 0x101;
      /// <summary>
      /// The toolbar id, 0x1000, lies apart from the command ids in the 0x101 to 0x115 range.
      /// </summary>
      public const uint TWToolbar = 0x1000;
      public const uint cmdidAddWatch = 0x106;
      public const uint cmdidTimer = 0x107;
      public const uint cmdidDelete = 0x108;
      public const uint cmdidWriteToFile = 0x109;
      public const uint cmdidRemoveAll = 0x110;
      public const uint cmdidEdit = 0x111;
      public const uint cmdidOptions = 0x112;
      public const uint cmdidDisableToggle = 0x113;
      public const uint cmdidAddHistory = 0x114;
      public const uint cmdidHelp = 0x115;
   }
}
