/*
 * Supplies fixed English text for buttons, progress labels and dialogs through IAppStrings, each
 * getter returning the same literal on every read.
 */
namespace CydeBex.AppStrings
{
    public class EnglishAppStrings : IAppStrings
    {
        public string Ok => "Ok";
        public string Yes => "Yes";
        public string Cancel => "Cancel";
        /// <summary>
        /// The progress labels already end in an ellipsis, so callers need not add one.
        /// </summary>
        public string Saving => "Saving...";
        public string Deleting => "Deleting...";
        public string Exporting => "Exporting...";
        public string Importing => "Importing...";

        // Dialogs strings
        public string GenericNetworkErrorTitle => "Did your phone go swimming?";
        /// <summary>
        /// This message goes with the network error title above.
        /// </summary>
        public string GenericNetworkErrorMessage => "We couldn't connect to the clouds, please check the weather and try again!";
        public string DiscardChangesTitle => "Discard Changes?";
        public string DiscardChangesMessage => "Are you sure you want to leave without saving your changes?";
    }
}
