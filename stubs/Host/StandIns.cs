// Stands in for the phone platform: the phone's hardware and services as the device stand-ins
// see them (storage folder, network, camera, fingerprint sensor, signature pad, popups); the
// host's commands set their state here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Fingerprint;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix.Host
{
    /// <summary>
    /// The host's controls on the device stand-ins.
    /// </summary>
    public static class StandIns
    {
        /// <summary>The phone's storage: Preferences and SecureStorage keep their files in the data folder.</summary>
        internal static void Boot(string dataDir)
        {
            Platform.DataFolder = dataDir;
            CrossMedia.StorageFolder = Path.Combine(dataDir, "external", "files", "Pictures");
        }

        /// <summary>A new app start: no popup is open.</summary>
        internal static void ClearPopups()
        {
            foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse())
            {
                try
                {
                    PopupNavigation.Instance.RemovePageAsync(popup, false);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>`net on|off`: Internet over WiFi, or no network.</summary>
        public static void SetNetwork(bool on)
        {
            if (on)
                Connectivity.SetState(NetworkAccess.Internet, ConnectionProfile.WiFi);
            else
                Connectivity.SetState(NetworkAccess.None);
        }

        /// <summary>`camera FILE`: the picture the camera takes next (null: the user cancels).</summary>
        public static void SetNextPhoto(string path)
        {
            CrossMedia.NextPhotoPath = path;
        }

        /// <summary>
        /// `finger ok|fail|none`: the next touch on the sensor is accepted (ok) or refused (fail);
        /// none: the phone has no usable sensor.
        /// </summary>
        public static void SetFinger(string mode)
        {
            CrossFingerprint.Sensor.Available = mode != "none";
            CrossFingerprint.Sensor.NextTouch = mode == "ok" ? FingerprintTouch.Ok : FingerprintTouch.Fail;
        }

        /// <summary>`draw N ...`: a stroke on the signature pad.</summary>
        public static void AddStroke(object pad, IEnumerable<Point> points)
        {
            ((SignaturePadView)pad).AddStroke(points);
        }

        internal static int StrokeCount(SignaturePadView pad)
        {
            return pad.Strokes?.Count() ?? 0;
        }
    }
}
