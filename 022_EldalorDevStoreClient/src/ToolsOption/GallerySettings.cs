/*
 * Holds the gallery options on a Clide settings manager, which it keeps so Save can write them
 * back.
 */
using Clide;
using System.ComponentModel;

namespace Eldalor.DevStore.Client.ToolsOption
{
	[Settings]
	public class GallerySettings : Settings
	{
		public GallerySettings(ISettingsManager manager) : base(manager)
		{
			Manager = manager;
		}

		private ISettingsManager Manager { get; set; }

		/// <summary>
		/// The updates view model's DontShowAgain reports the inverse of this flag.
		/// </summary>
		[DefaultValue(true)]
		public virtual bool ShowUpdates { get; set; }

		public virtual void Save()
		{
			Manager.Save(this, false);
		}
	}
}
