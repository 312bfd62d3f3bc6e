// Stand-in for Plugin.Fingerprint's sensor implementation: shows the prompt on the host's screen and answers from CrossFingerprint.Sensor.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// Answers from CrossFingerprint.Sensor, checking availability, then cancellation, and only
    /// then using up the next touch, and prints each outcome; unlike the plugin, it shows no system
    /// prompt and waits for no user.
    /// </summary>
    class FingerprintImplementation : IFingerprint
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) =>
            Task.FromResult(CrossFingerprint.Sensor.Available);

        /// <summary>
        /// Writes "fingerprint: TITLE - REASON: RESULT" to standard output (the host's screen) and
        /// answers with the sensor's next touch.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            if (authRequestConfig == null)
                throw new ArgumentNullException(nameof(authRequestConfig));

            FingerprintAuthenticationResult result;
            if (!CrossFingerprint.Sensor.Available)
                result = new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "Fingerprint sensor not available" };
            else if (cancellationToken.IsCancellationRequested)
                result = new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled, ErrorMessage = "Authentication canceled" };
            else if (CrossFingerprint.Sensor.TakeNextTouch() == FingerprintTouch.Ok)
                result = new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded };
            else
                result = new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Fingerprint not recognized" };

            Console.Out.WriteLine("fingerprint: " + authRequestConfig.Title + " - " + authRequestConfig.Reason + ": " + result.Status);
            return Task.FromResult(result);
        }
    }
}
