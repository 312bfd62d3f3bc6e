// Stand-in for Xamarin.Essentials.Browser: "opens" a page by showing its address on the host's screen.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Writes "opened: URL" to standard output, the host's screen.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            Console.Out.WriteLine("opened: " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.AbsoluteUri);
    }
}
