using Xamarin.Forms.Internals;

namespace meltetix
{
    public static class NameScopeExtensions
    {
        /// <summary>
        /// Registers a view built in code under a name, so FindByName finds it as if it had been
        /// named in XAML.
        /// </summary>
        public static void RegisterName(this NameScope nameScope, string name, object scopedElement)
        {
            ((INameScope)nameScope).RegisterName(name, scopedElement);
        }
    }
}
