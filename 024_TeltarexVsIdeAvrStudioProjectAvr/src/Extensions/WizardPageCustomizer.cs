namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions
{
  /// <summary>
  /// Represents the customizations done to a wizrd page.
  /// </summary>
  public class WizardPageCustomizer
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of WizardPageCustomizer
    /// </summary>
    /// <param name="pageTitle">Page title</param>
    /// <param name="pageSubTitle">Page Subtitle</param>
    /// <param name="enablePreviousButton">true to enable previous button; false otherwise</param>
    /// <param name="enableNextButton">true to enable next button; false otherwise</param>
    /// <param name="enableFinishButton">true to enable finish button; false otherwise</param>
    /// <param name="enableCancelButton">true to enable cancel button; false otherwise</param>
    /// <param name="previousButtonText">Text to be displayed on the button which takes the user to the previous page.</param>
    /// <param name="nextButtonText">Text to be displayed on the button which takes the user to the next page.</param>
    /// <param name="finishButtonText">Text to be displayed on the button which takes the user to the completion of the wizard.</param>
    /// <param name="cancelButtonText">Text to be displayed on the button which takes the user to the cancellation of the wizard.</param>
    public WizardPageCustomizer(
      string pageTitle,
      string pageSubTitle = "",
      bool enablePreviousButton = true,
      bool enableNextButton = true,
      bool enableFinishButton = true,
      bool enableCancelButton = true,
      string previousButtonText = "< &Previous",
      string nextButtonText = "&Next >",
      string finishButtonText = "&Finish",
      string cancelButtonText = "&Cancel")
    {
      // Only pageTitle is required; the defaults enable all four buttons with standard labels,
      // where "&" marks the access key.
      this.EnablePreviousButton = enablePreviousButton;
      this.EnableNextButton = enableNextButton;
      this.EnableFinishButton = enableFinishButton;
      this.EnableCancelButton = enableCancelButton;
      this.PreviousButtonText = previousButtonText;
      this.NextButtonText = nextButtonText;
      this.FinishButtonText = finishButtonText;
      this.CancelButtonText = cancelButtonText;
      this.PageTitle = pageTitle;
      this.PageSubTitle = pageSubTitle;
    }

    #endregion Constructors

    #region Public properties

    /// <summary>
    /// Gets a value indicating whether [enable previous button].
    /// </summary>
    /// <value><c>true</c> if [enable previous button]; otherwise, <c>false</c>.</value>
    public bool EnablePreviousButton { get; private set; }

    /// <summary>
    /// Gets a value indicating whether [enable next button].
    /// </summary>
    /// <value><c>true</c> if [enable next button]; otherwise, <c>false</c>.</value>
    public bool EnableNextButton { get; private set; }

    /// <summary>
    /// Gets a value indicating whether [enable finish button].
    /// </summary>
    /// <value><c>true</c> if [enable finish button]; otherwise, <c>false</c>.</value>
    public bool EnableFinishButton { get; private set; }

    /// <summary>
    /// Gets a value indicating whether [enable cancel button].
    /// </summary>
    /// <value><c>true</c> if [enable cancel button]; otherwise, <c>false</c>.</value>
    public bool EnableCancelButton { get; private set; }

    /// <summary>
    /// Gets the text of the previous button.
    /// </summary>
    /// <value>The text of the previous button.</value>
    public string PreviousButtonText { get; private set; }

    /// <summary>
    /// Gets the text of the next button.
    /// </summary>
    /// <value>The text of the next button.</value>
    public string NextButtonText { get; private set; }

    /// <summary>
    /// Gets the text of the finish button.
    /// </summary>
    /// <value>The text of the finish button.</value>
    public string FinishButtonText { get; private set; }

    /// <summary>
    /// Gets the text of the cancel button.
    /// </summary>
    /// <value>The text of the cancel button.</value>
    public string CancelButtonText { get; private set; }

    /// <summary>
    /// Gets the page title.
    /// </summary>
    /// <value>The page title.</value>
    public string PageTitle { get; private set; }

    /// <summary>
    /// Gets the page sub title.
    /// </summary>
    /// <value>The page sub title.</value>
    public string PageSubTitle { get; private set; }

    #endregion Public properties
  }
}
