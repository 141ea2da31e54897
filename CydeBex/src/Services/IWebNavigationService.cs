/*
 * Contract for navigating to a web address given either as a string or as a Uri.
 */
using System;
using System.Threading.Tasks;

namespace CydeBex.Services
{
    public interface IWebNavigationService
    {
        Task Navigate(string url);
        Task Navigate(Uri uri);
    }
}
