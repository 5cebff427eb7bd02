/*
 * Holds a catalog product's descriptive text, pricing, ratings, download count, version and
 * current release. Its members are virtual so subclasses can override them, as Kind is meant to
 * be.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
    public class Product : AggregateRoot
    {
        public Product()
        {
        }

        /// <summary>
        /// Not stored; the base always reports Other, and subclasses may override it to report
        /// their own kind.
        /// </summary>
        [NotMapped]
        public virtual ProductKind Kind
        {
            get
            {
                return ProductKind.Other;
            }
        }

        public virtual string ExtensionId { get; set; }
        public virtual Release CurrentRelease { get; set; }
        [Required]
        public virtual string Author { get; set; }
        public virtual string MoreInfoUrl { get; set; }
        public virtual string GettingStartedUrl { get; set; }
        public virtual string Keywords { get; set; }
        [Required]
        [StringLength(1024)]
        public virtual string Name { get; set; }
        [Required]
        public virtual string Description { get; set; }
        public virtual string RichDescription { get; set; }
        /// <summary>
        /// ReadOnly(true) affects component metadata only; the setter stays public.
        /// </summary>
        [Required]
        [ReadOnly(true)]
        public virtual DateTimeOffset CreatedDate { get; set; }
        [Required]
        public virtual DateTimeOffset UpdatedDate { get; set; }
        [Required]
        public virtual EntityVersion Version { get; set; }
        public virtual int RatingCount { get; set; }
        public virtual int DownloadCount { get; set; }
        public virtual double RatingAverage { get; set; }
        public virtual double Score { get; set; }
        public virtual decimal FullPrice { get; set; }
        public virtual decimal UpgradePrice { get; set; }
        /// <summary>
        /// Not stored, so it is null on load until something sets it.
        /// </summary>
        [NotMapped]
        public virtual EntityVersion LatestPurchasedReleaseVersion { get; set; }

        [NotMapped]
        public virtual string FullName
        {
            get
            {
                // Joins Name and the version text with a space, for example Name "Tool" and
                // version 1.2 give "Tool 1.2"; a null Version leaves a trailing space.
                return string.Format("{0} {1}", this.Name, this.Version);
            }
        }
    }
}
