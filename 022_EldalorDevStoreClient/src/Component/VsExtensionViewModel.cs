namespace Eldalor.DevStore.Client.Component {
	using Microsoft.VisualStudio.ExtensionsExplorer;
	using System;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// Abstract VsExtension everything needs to implement.
	/// </summary>
	internal abstract class VsExtensionViewModel : ViewModel, IVsExtension {
		/// <summary>
		/// The image fields start as null. The setters raise a change notification only when the
		/// value differs under object.Equals.
		/// </summary>
		private BitmapSource mediumThumbnailImage;
		private BitmapSource previewImage;
		private BitmapSource smallThumbnailImage;

		#region Properties

		/// <summary>
		/// Gets the extension description.
		/// </summary>
		/// <value>The description.</value>
		public abstract string Description { get; }

		/// <summary>
		/// Gets or sets the medium thumbnail image.
		/// </summary>
		/// <value>The medium thumbnail image.</value>
		public BitmapSource MediumThumbnailImage {
			get { return this.mediumThumbnailImage; }
			set {
				// Skips the notification when the same image is assigned again, so bound views do
				// not refresh for nothing.
				if (!object.Equals(this.mediumThumbnailImage, value)) {
					this.mediumThumbnailImage = value;
					// The string must match the property name exactly, or bindings to this
					// property won't update.
					this.OnPropertyChanged("MediumThumbnailImage");
				}
			}
		}

		/// <summary>
		/// Gets or sets the preview image.
		/// </summary>
		/// <value>The preview image.</value>
		public BitmapSource PreviewImage {
			get { return this.previewImage; }
			set {
				// Same rule as the thumbnail: the notification is raised only on a real change.
				// Assigning null clears the image and notifies once.
				if (!object.Equals(this.previewImage, value)) {
					this.previewImage = value;
					this.OnPropertyChanged("PreviewImage");
				}
			}
		}

		/// <summary>
		/// Gets or sets the small thumbnail image.
		/// </summary>
		/// <value>The small thumbnail image.</value>
		public BitmapSource SmallThumbnailImage {
			get { return this.smallThumbnailImage; }
			set {
				if (!object.Equals(this.smallThumbnailImage, value)) {
					this.smallThumbnailImage = value;
					this.OnPropertyChanged("SmallThumbnailImage");
				}
			}
		}

        /// <summary>
        /// Gets unique id for the extension.
        /// </summary>
        /// <value>The id.</value>
        public abstract string Id { get; }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public abstract bool IsSelected { get; set; }

        /// <summary>
        /// Gets extension name.
        /// </summary>
        /// <value>The name.</value>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public abstract float Priority { get; }
    }
}
