/*
 * Gives the full path of "push_data.json" inside the app's documents folder; nothing is read or
 * written here.
 */
using System;
using System.IO;
using Microsoft.AppCenter.Push;
using Xamarin.Forms;

namespace meltetix
{
    internal static class PushNotificationKeys
    {
        private const string FileName = "push_data.json";

        public static string FilePath()
        {
            string doc = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            return Path.Combine(doc, FileName);
        }
    }
}
