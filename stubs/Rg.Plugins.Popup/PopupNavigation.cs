// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of open popups that the host shows above the pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The popups that are open, last pushed on top. Pushing parents the page to
    /// Application.Current and sends Appearing; popping sends Disappearing and unparents it.
    /// </summary>
    public class PopupNavigation
    {
        static readonly Lazy<PopupNavigation> instance = new Lazy<PopupNavigation>(() => new PopupNavigation());

        readonly object sync = new object();
        readonly List<PopupPage> stack = new List<PopupPage>();
        readonly HashSet<PopupPage> removing = new HashSet<PopupPage>();

        PopupNavigation()
        {
        }

        public static PopupNavigation Instance => instance.Value;

        /// <summary>
        /// The open popups, bottom first: the host shows the last one.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (sync)
                {
                    return stack.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Raised after a popup was pushed (for the host to show it).
        /// </summary>
        public event EventHandler<PopupNavigationEventArgs> Pushed;

        /// <summary>
        /// Raised after a popup was removed.
        /// </summary>
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (sync)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                stack.Add(page);
            }

            // Nothing is drawn here, unlike Rg.Plugins.Popup, which adds the page to a native
            // platform view. In this stub, the page only appears if a host listening to Pushed
            // shows it. Likewise, removing the page only raises Popped and takes nothing off the
            // screen.
            page.Parent = Application.Current;
            await page.AppearingAnimationBegin();
            page.SendAppearing();
            await page.AppearingAnimationEnd();

            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (sync)
            {
                page = stack.LastOrDefault(p => !removing.Contains(p));
            }
            if (page == null)
                throw new InvalidOperationException("No Page in PopupStack");
            return RemovePageAsync(page, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            List<PopupPage> pages;
            lock (sync)
            {
                pages = stack.Where(p => !removing.Contains(p)).ToList();
            }
            if (pages.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            for (int i = pages.Count - 1; i >= 0; i--)
                await RemovePageAsync(pages[i], animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (sync)
            {
                if (!stack.Contains(page) || removing.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                removing.Add(page);
            }

            try
            {
                await page.DisappearingAnimationBegin();
                page.SendDisappearing();
                await page.DisappearingAnimationEnd();
            }
            catch
            {
                lock (sync)
                {
                    removing.Remove(page);
                }
                throw;
            }

            lock (sync)
            {
                stack.Remove(page);
                removing.Remove(page);
            }
            page.Parent = null;

            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }
    }

    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}
