/*
 * Read-only localized text for shared dialog buttons, saving, deleting, exporting and importing
 * messages, network errors and the discard-changes prompt.
 */
namespace CydeBex
{
    public interface IAppStrings
    {
        string Ok { get; }
        string Yes { get; }
        string Cancel { get; }
        string Saving { get; }
        string Deleting { get; }
        string Exporting { get; }
        string Importing { get; }
        string GenericNetworkErrorTitle { get; }
        string GenericNetworkErrorMessage { get; }
        string DiscardChangesTitle { get; }
        string DiscardChangesMessage { get; }
    }
}
