/*
 * A register group that stands for one device mode: it takes its name and caption from the mode,
 * then replaces the caption and tooltip with text showing the mode name and the qualifier
 * condition that selects the mode. Name returns the caption, so the mode is listed under its
 * display text.
 */
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
   class RegisterModeInstance : RegisterGroupInstance
   {
      IMode mode;

      public RegisterModeInstance(IMode mode)
         : base(mode.Name, mode.Caption)
      {
         this.mode = mode;
         // Example: caption "Normal" with name "N" gives "Normal (N)"; an empty caption gives just
         // "N".
         if (string.IsNullOrEmpty(mode.Caption))
         {
            Caption = string.Format("{0}", mode.Name);
         }
         else
         {
            Caption = string.Format("{0} ({1})", mode.Caption, mode.Name);
         }
         // Example: qualifier Q, mask 0x0F and value 3 give "Qualifier: (Q & 0x0F) == 3"; without
         // a mask the tooltip is "Qualifier: Q == 3".
         if (string.IsNullOrEmpty(mode.QualifierMask))
         {
            ToolTip = modeTip(mode.Qualifier, mode.QualifierValue);
         }
         else
         {
            ToolTip = modeTip(mode.Qualifier, mode.QualifierMask, mode.QualifierValue);
         }
      }

      static string modeTip(string qualifier, string qualifierMask, string qualifierValue) =>
          string.Format("Qualifier: ({0} & {1}) == {2}", qualifier, qualifierMask, qualifierValue);

      static string modeTip(string qualifier, string qualifierValue) =>
          string.Format("Qualifier: {0} == {1}", qualifier, qualifierValue);

      public sealed override string Caption
      {
         get;
         internal set;
      }

      public sealed override string ToolTip
      {
         get;
         internal set;
      }

      public sealed override string Name
      {
         get
         {
            return Caption;
         }

         internal set
         {
            base.Name = value;
         }
      }
   }
}
