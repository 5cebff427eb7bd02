/*
 * Refreshes the cached kit database from an update source given either as a local file path or as
 * a web address. A file is copied straight into the cache. A web address is first checked with a
 * HEAD request whose ETag is compared with the one stored beside the cache, and only on a mismatch
 * is the database downloaded on a background task. Progress and outcome are shown on the Visual
 * Studio status bar.
 */
using System;
using System.IO;
using System.Net;
using Teltarex.PelmeVikLib;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using System.Linq;
using ObvaFen.Services;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Teltarex.PelmeVik
{
	public class UpdateHelper
	{
		private DTE dte;

		public readonly string KIT_DATABASE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Teltarex\\ObvaFen\\KitDatabase\\";

		public UpdateHelper()
		{
			dte = Package.GetGlobalService(typeof(DTE)) as DTE;
		}

		public void GetUpdate(string sURL)
		{
			// An empty URL is what the window passes when online use is off.
			if (sURL.Length == 0)
			{
				dte.StatusBar.Text = "Update disabled in Tools->Options";
				return;
			}

			UriBuilder uriA = new UriBuilder(sURL);
			var isFile = uriA.Uri.IsFile;
			var isValid = uriA.Uri.IsWellFormedOriginalString();

			string path = CachePath();

			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);


			if (isFile)
			{
				if (File.Exists(sURL))
				{
					// Deleting the stored ETag after the copy makes the next web check report out
					// of date, so a later web update downloads again instead of keeping this file.
					File.Delete(path + "KitDatabase.xml");
					File.Copy(uriA.Uri.LocalPath, path + "KitDatabase.xml");
					File.Delete(path + "KitDatabase-etag.txt");
					dte.StatusBar.Text = "Local File: employed. RECONNECT kit to apply changes";
				}
				else
				{
					dte.StatusBar.Text = "Not valid file path";
				}
			}
			else
			{
				// Needs a dot past the first character; a string with no dot, or starting with
				// one, is rejected.
				if (sURL.IndexOf('.') > 0)
				{
					if (IsUpdated(uriA.Uri)) {
						dte.StatusBar.Text = "Kit information is up to date";
						return;
					}
					
					else if (sURL.Length > 0)
					{
						Task.Factory.StartNew(() =>
						{
							GetUpdateFromAddress(uriA.Uri);
						});
					}
					else
					{
						ATServiceProvider.StatusService.ReportError("Trying to update kits database failed. No update URL provided in file.");
					}
				}
				else
				{
					dte.StatusBar.Text = "Not valid URI to update server";
				}
			}
		}

		/**
		* This function checks if the Kit Database in cache is up to date
		* If it does not have a cache, or the server if different, return false
		*/
		public bool IsUpdated(Uri url)
		{
			string cachePath = KitDatabaseCacheFile(CachePath());

			// No stored ETag file means no known version, so the cache counts as out of date.
			if (!File.Exists(cachePath))
				return false;

			string currentCacheTag = File.ReadAllText(cachePath);

			WebRequest request = WebRequest.Create(url);
			request.Proxy = WebRequest.DefaultWebProxy;
			// HEAD fetches only headers, so the ETag is read without downloading the database.
			request.Method = "HEAD";

			string serverTag = null;

			SetUpdateProgress(true);
			try
			{
				using (var response = request.GetResponse())
				{
					serverTag = response.Headers.Get("Etag");
				}

				if (serverTag == null) // missing etag
				{
					SetUpdateProgress(false);
					return false;
				}
			}
			catch (WebException error)
			{
                if (error.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = error.Response as HttpWebResponse;
                    if (response != null)
                    {
                        ATServiceProvider.StatusService.ReportError("Trying to update kits database from " + url.ToString() + " Gave HTTP Status Code: " + (int)response.StatusCode);
                    }
                }
			}

			SetUpdateProgress(false);
			return String.Equals(currentCacheTag, serverTag, StringComparison.InvariantCultureIgnoreCase);
		}

		private string KitDatabaseCacheFile(string path)
		{
			// The cache path ends with a separator, so GetDirectoryName yields the cache folder
			// itself and the tag file lands beside KitDatabase.xml.
			return Path.Combine(Path.GetDirectoryName(path), "KitDatabase-etag.txt");
		}

		private void GetUpdateFromAddress(Uri sURL)
		{
			bool updated = false;
			try
			{
				SetUpdateProgress(true);

				WebRequest request = WebRequest.Create(sURL);
				request.Proxy = WebRequest.DefaultWebProxy;

				string serverTag;
				string xmlContent = string.Empty;
				using (var response = request.GetResponse())
				{
					serverTag = response.Headers.Get("Etag");
					using (var streamReader = new StreamReader(response.GetResponseStream()))
					{
						xmlContent = streamReader.ReadToEnd();
					}
				}

				string xmlPath = CachePath();

				if (!Directory.Exists(xmlPath))
					Directory.CreateDirectory(xmlPath);

				string filename = Path.Combine(Path.GetDirectoryName(xmlPath), "KitDatabase.xml");
				// Parsing before saving means content that isn't XML throws here and the existing
				// cached database is left untouched.
				XDocument xml = XDocument.Parse(xmlContent);
				xml.Save(filename);

				// Without an ETag header the stored tag file is left as it was.
				if (serverTag != null)
				{
					File.WriteAllText(KitDatabaseCacheFile(xmlPath), serverTag);
				}
				updated = true;
			}
			catch (WebException error)
			{
                if (error.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = error.Response as HttpWebResponse;
                    if (response != null)
                    {
                        ATServiceProvider.StatusService.ReportError("Trying to update kits database from " + sURL + " Gave HTTP Status Code: " + (int)response.StatusCode);
                    }
                }
                else
                {
                    ATServiceProvider.StatusService.ReportError("Trying to update kits database from " + sURL + " failed: " + error.Message);
                }
				return;
			}
			catch (Exception error)
			{
				ATServiceProvider.StatusService.ReportError("Trying to update kits database from " + sURL + " failed: " + error.Message);
				return;
			}
			finally
			{
				// Runs on both success and failure; after an error the status bar then shows
				// that the update failed instead of the "Updated" text.
				SetUpdateProgress(false);
				if (!updated && dte != null)
					dte.StatusBar.Text = "Updating kit information failed";
			}
		}
		
		private string CachePath()
		{
			// Returns the path part of the cache folder with URI escapes such as %20 removed. The
			// trailing separator is kept, which the GetDirectoryName calls rely on.
			UriBuilder uri = new UriBuilder(KIT_DATABASE_FOLDER);
			return Uri.UnescapeDataString(uri.Path);
		}

		/// <summary>
		///     Sets the update progress status back in VS studio to show that the plugin is active/working.
		/// </summary>
		/// <param name="inProgress">Whether it is now in the download process.</param>
		private void SetUpdateProgress(bool inProgress)
		{
			// Without DTE there is no status bar, so nothing is shown.
			if (dte == null) return;
			dte?.StatusBar?.Animate(inProgress, vsStatusAnimation.vsStatusAnimationSync);
			// The end-of-progress text always claims success; GetUpdateFromAddress overwrites it
			// after a failure.
			if (inProgress)
				dte.StatusBar.Text = "Updating kit information...";
			else
				dte.StatusBar.Text = "Updated kit information. RECONNECT kit to apply changes";
		}
	}
}
