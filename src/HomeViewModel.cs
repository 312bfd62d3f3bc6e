/*
 * An empty class with only a parameterless constructor and no state.
 */
using Rg.Plugins.Popup.Services;

namespace meltetix
{
    public class HomeViewModel
    {
        public HomeViewModel()
        {
        }
    }
}
