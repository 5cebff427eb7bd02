namespace Eldalor.DevStore.Client.Component
{
    internal partial class MarketEntryViewModel
    {
        /// <summary>
        /// Binds the entry's commands to its actions.
        /// </summary>
        private void InitializeCommands()
        {
            this.MarketActionCommand = new Command(this.ExecuteMarketAction);
            this.DownloadTrialCommand = new Command(this.ExecuteDownloadTrialAction);
            this.EditReviewCommand = new Command(this.EditReview);
            this.LoadMoreCommand = new Command(this.LoadMoreReviews);
            this.SubmitReviewCommand = new Command(this.SubmitReview, this.CanSubmitReview);
        }
    }
}
