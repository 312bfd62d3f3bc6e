using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Navigation helpers that keep a double tap from stacking the same page twice.
    /// </summary>
    public static class FormsExtensions
    {
        /// <summary>
        /// Pushes the page unless a page of the same type is already on top of the stack.
        /// </summary>
        public static async Task PushSingleAsync(this INavigation navigation, Page page, bool animated = true)
        {
            var top = navigation.NavigationStack.LastOrDefault();
            if (top != null && top.GetType() == page.GetType())
            {
                return;
            }
            await navigation.PushAsync(page, animated);
        }

        /// <summary>
        /// Pushes the page as a modal unless a page of the same type is already the top modal.
        /// </summary>
        public static async Task PushModalSingleAsync(this INavigation navigation, Page page, bool animated = true)
        {
            var top = navigation.ModalStack.LastOrDefault();
            if (top != null && top.GetType() == page.GetType())
            {
                return;
            }
            await navigation.PushModalAsync(page, animated);
        }
    }
}
