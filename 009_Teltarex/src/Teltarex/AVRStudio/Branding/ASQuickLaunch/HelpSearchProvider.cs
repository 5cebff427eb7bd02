using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// This attribute is also the search category, since Category returns this type's GUID.
    /// </summary>
    [Guid(GuidList.guidHelpQuickLaunchSearchProvider)]
    public class HelpSearchProvider : IVsSearchProvider
    {
        private const string CategoryShortcutString = "help";
        private IVsImageService2 _imageService;
        protected IVsUIObject _resultsIcon;

        #region public Members

        /// <summary>This method is invoked to create a search task.</summary>
        /// <param name="dwCookie">The cookie for this search task.</param>
        /// <param name="pSearchQuery">The query to process.</param>
        /// <param name="pSearchCallback">The callback object for reporting results.</param>
        /// <returns>The newly created search task.</returns>
        public IVsSearchTask CreateSearch(uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchProviderCallback pSearchCallback)
        {
            // A zero cookie gets no task; only non-zero cookies reach HelpSearchTask.
            if (dwCookie == 0)
            {
                return null;
            }
            return new HelpSearchTask(this, dwCookie, pSearchQuery, pSearchCallback);
        }

        /// <summary>This method is invoked to recreate a search result from its persistence data.</summary>
        /// <param name="lpszPersistenceData">The persistence string data for the result.</param>
        /// <returns>The search result, or null if it cannot be created.</returns>
        public IVsSearchItemResult CreateItemResult(string lpszPersistenceData)
        {
            // Yields null when the data does not split into four fields or lacks a title or id.
            return HelpSearchResult.FromPersistenceData(lpszPersistenceData, this);
        }

        public Guid Category
        {
            get
            {
                // Read from the Guid attribute on this class, so changing that attribute changes
                // the category.
                return GetType().GUID;
            }
        }

        public string DisplayText
        {
            get
            {
                return Resources.HelpSearchProviderDisplayText;
            }
        }

        public string Description
        {
            get
            {
                return Resources.HelpSearchProviderDescription;
            }
        }

        /// <summary>ImageService for the search provider.</summary>
        public IVsImageService2 ImageService
        {
            get
            {
                // Fetched on first use and cached; a null result is not cached, so the lookup runs
                // again on the next access.
                return _imageService ?? (_imageService = ATServiceProvider.GetService<SVsImageService, IVsImageService2>());
            }
        }

        /// <summary>Icon to be displayed for the results</summary>
        public IVsUIObject ResultsIcon
        {
            get
            {
                // Built once and shared by every result this provider creates.
                if (_resultsIcon == null)
                {
                    // Requests a 16x16 logical bitmap at 96 DPI.
                    var imageAttributes = new Microsoft.VisualStudio.Imaging.Interop.ImageAttributes
                    {
                        StructSize = Marshal.SizeOf(typeof(Microsoft.VisualStudio.Imaging.Interop.ImageAttributes)),
                        Dpi = 96, // (In this example, we are ignoring Dots Per Inch (DPI) and scaling)
                        LogicalWidth = 16,  // The parameter 16 is not a pixel size, unless the resulting image has Dpi = 96.
                        LogicalHeight = 16,
                        ImageType = (uint)Microsoft.VisualStudio.Imaging.Interop._UIImageType.IT_Bitmap,
                        Format = (uint)Microsoft.VisualStudio.Imaging.Interop._UIDataFormat.DF_WinForms,// Returned object is GDI+ Image
                        Flags = (uint)(Microsoft.VisualStudio.Imaging.Interop._ImageAttributesFlags.IAF_RequiredFlags) // Scale the image as needed
                    };
                    // Any failure here surfaces when a result is constructed, because every result
                    // reads this icon.
                    _resultsIcon = ImageService.GetImage(Microsoft.VisualStudio.Imaging.KnownMonikers.HelpTableOfContents, imageAttributes);
                }
                return _resultsIcon;
            }
        }

        /// <summary>ShortCut string.</summary>
        public string Shortcut
        {
            get
            {
                // Lets the user limit Quick Launch to this category by typing this text as a
                // prefix.
                return CategoryShortcutString;
            }
        }

        /// <summary>Tooltip.</summary>
        public string Tooltip
        {
            get
            {
                // The category itself shows no tooltip.
                return null;
            }
        }

        /// <summary>method to provide settings for the UI governing the search operation.</summary>
        /// <param name="pSearchOptions">The IVsUIDataSource object.</param>
        public void ProvideSearchSettings(IVsUIDataSource pSearchOptions)
        {

        }
        #endregion
    }
}
