/*
 * Models one versioned release of a product, with descriptive fields, counters, prices and its
 * files. Apart from PrimaryBlob, every file lives in ExtraBlobs. Each named accessor such as Icon
 * or Image01 finds the first blob whose Tags equals that name, and each setter goes through
 * UpdateBlob, so the collection is the only storage behind them.
 */
namespace Eldalor.DevStore.Domain
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Data.Entity;
	using System.Linq;

	public class Release : AggregateRoot
	{
		[Required]
		public virtual string Author { get; set; }

		public virtual string MoreInfoUrl { get; set; }

		public virtual string GettingStartedUrl { get; set; }

		public virtual string Keywords { get; set; }

		[Required, StringLength(1024)]
		public virtual string Name { get; set; }

		[Required]
		public virtual string Description { get; set; }

		public virtual string RichDescription { get; set; }

		[Required]
		public virtual DateTimeOffset CreatedDate { get; set; }

		[Required]
		public virtual EntityVersion Version { get; set; }

		public virtual int RatingCount { get; set; }

		public virtual int DownloadCount { get; set; }

		public virtual double RatingAverage { get; set; }

		public virtual double Score { get; set; }

		public virtual decimal FullPrice { get; set; }

		public virtual decimal UpgradePrice { get; set; }

		public virtual decimal? Fee { get; set; }

		public virtual bool IsTrial { get; set; }

		public virtual Blob PrimaryBlob { get; set; }

		/// <summary>
		/// Must be non-null before any tagged accessor is read or set, since each one queries it
		/// directly.
		/// </summary>
		public virtual ICollection<Blob> ExtraBlobs { get; set; }

		/// <summary>
		/// Not stored; joins Name and the string form of Version with one space, so a Name of "Foo"
		/// gives "Foo " followed by the version text.
		/// </summary>
		[NotMapped]
		public virtual string FullName => string.Format("{0} {1}", Name, Version);

		/// <summary>
		/// Matching is exact, case-sensitive equality on Tags, so a blob tagged "trial" or
		/// "Trial,Icon" is not found.
		/// </summary>
		[NotMapped]
		public virtual Blob Trial 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Trial"); } 
			set { UpdateBlob("Trial", value); } 
		}

		[NotMapped]
		public virtual Blob Icon 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Icon"); } 
			set { UpdateBlob("Icon", value); } 
		}

		[NotMapped]
		public virtual Blob PreviewImage 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "PreviewImage"); }
			set { UpdateBlob("PreviewImage", value); } 
		}

		[NotMapped]
		public virtual Blob License 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "License"); } 
			set { UpdateBlob("License", value); } 
		}

		[NotMapped]
		public virtual Blob Image01 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Image01"); } 
			set { UpdateBlob("Image01", value); } 
		}

		[NotMapped]
		public virtual Blob Image02 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Image02"); } 
			set { UpdateBlob("Image02", value); } 
		}


		[NotMapped]
		public virtual Blob Image03 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Image03"); } 
			set { UpdateBlob("Image03", value); } 
		}

		[NotMapped]
		public virtual Blob Image04 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Image04"); } 
			set { UpdateBlob("Image04", value); } 
		}

		[NotMapped]
		public virtual Blob Image05 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "Image05"); } 
			set { UpdateBlob("Image05", value); } 
		}

		[NotMapped]
		public virtual Blob CompanyLogo 
		{ 
			get { return ExtraBlobs.FirstOrDefault(p => p.Tags == "CompanyLogo"); } 
			set { UpdateBlob("CompanyLogo", value); } 
		}

		/// <summary>
		/// Replaces the blob held under a tag: removes the first existing match, then stamps the
		/// new blob with the tag and adds it. Passing null only removes.
		/// </summary>
		private void UpdateBlob(string tag, Blob newValue)
		{
			var existing = ExtraBlobs.FirstOrDefault(b => b.Tags == tag);

			// Compares references and bypasses any overloaded equality, so reassigning the same
			// instance, or null when none exists, changes nothing.
			if ((object)existing == (object)newValue)
				return;

			if (existing != null)
			{
				this.ExtraBlobs.Remove(existing);
			}

			if (newValue != null)
			{
				// Overwrites any Tags the blob already had, so a blob reused under a second name
				// no longer matches its first.
				newValue.Tags = tag;
				this.ExtraBlobs.Add(newValue);
			}
		}
	}
}
