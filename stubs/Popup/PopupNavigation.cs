// Stand-in for Rg.Plugins.Popup's PopupNavigation: PushAsync shows a popup page as a modal
// page of Application.Current.MainPage and PopAsync closes the top one. PopupStack tells which
// popups are open, topmost last.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// The open popups, the topmost last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (popupStack)
                {
                    return popupStack.ToList();
                }
            }
        }

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (popupStack)
            {
                if (popupStack.Contains(page))
                {
                    throw new InvalidOperationException("This popup is already open.");
                }
                popupStack.Add(page);
            }

            try
            {
                // This stub shows the popup through Xamarin.Forms modal navigation of MainPage, so
                // it also appears in ModalStack. Rg.Plugins.Popup instead shows popups in its own
                // layer, outside the modal stack.
                await Navigation.PushModalAsync(page, animate);
            }
            catch
            {
                Remove(page);
                throw;
            }
        }

        /// <summary>
        /// Closes the topmost popup. A popup that something else has already taken off the modal
        /// stack is only forgotten.
        /// </summary>
        public async Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (popupStack)
            {
                if (popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is open.");
                }
                page = popupStack[popupStack.Count - 1];
                popupStack.RemoveAt(popupStack.Count - 1);
            }

            var navigation = Navigation;
            var modalStack = navigation.ModalStack;
            if (modalStack.LastOrDefault() == page)
            {
                await navigation.PopModalAsync(animate);
            }
            else if (modalStack.Contains(page))
            {
                lock (popupStack)
                {
                    popupStack.Add(page);
                }
                throw new InvalidOperationException("Another modal page is open above the popup.");
            }
        }

        static INavigation Navigation
        {
            get
            {
                var mainPage = Application.Current?.MainPage;
                if (mainPage == null)
                {
                    throw new InvalidOperationException("There is no main page to show a popup on.");
                }
                return mainPage.Navigation;
            }
        }

        void Remove(PopupPage page)
        {
            lock (popupStack)
            {
                popupStack.Remove(page);
            }
        }
    }
}
