/*
 * Wraps a product review for display with its author name. It exposes the review date in local
 * time, the comment with null turned into an empty string, and the rating.
 */
using System;
namespace Eldalor.DevStore.Client.Component
{
    using Eldalor.DevStore.Domain;
    class ReviewViewModel
    {
        public ReviewViewModel(ProductReview review, string author)
        {
            Guard.NotNull(() => review, review);
            Guard.NotNull(() => author, author);

            this.Review = review;
            this.Author = author;
            // Version is copied once and stays settable, while the other values are read live from
            // Review.
            this.Version = review.ReleaseVersion;
        }

        public virtual string Author { get; private set; }
        public virtual DateTime Date { get { return this.Review.Date.ToLocalTime(); } }
        public virtual string Comment { get { return this.Review.Comment ?? String.Empty; } }
        public virtual float Rating { get { return this.Review.Rating; } }
        public virtual EntityVersion Version { get; set; }

        internal virtual ProductReview Review { get; private set; }
    }
}
