// Stand-in for Plugin.Fingerprint's CrossFingerprint: the "phone's" fingerprint sensor, answering as the host says.
using System;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// Current is the sensor; Sensor is what the host tells it ("finger ok|fail|none").
    /// </summary>
    public static class CrossFingerprint
    {
        static readonly Lazy<IFingerprint> current = new Lazy<IFingerprint>(() => new FingerprintImplementation());

        public static IFingerprint Current => current.Value;

        /// <summary>
        /// For the host: whether a sensor is there and how the next touch goes.
        /// </summary>
        public static FingerprintSensor Sensor { get; } = new FingerprintSensor();
    }

    /// <summary>
    /// The sensor's state as the host sets it. By default it is available and the next touch is
    /// refused.
    /// </summary>
    public class FingerprintSensor
    {
        readonly object sync = new object();
        bool available = true;
        FingerprintTouch nextTouch = FingerprintTouch.Fail;

        /// <summary>
        /// false: the phone has no usable sensor ("finger none").
        /// </summary>
        public bool Available
        {
            get { lock (sync) return available; }
            set { lock (sync) available = value; }
        }

        /// <summary>
        /// How the next touch goes ("finger ok" / "finger fail"); one authentication uses it, after
        /// which touches are refused again.
        /// </summary>
        public FingerprintTouch NextTouch
        {
            get { lock (sync) return nextTouch; }
            set { lock (sync) nextTouch = value; }
        }

        internal FingerprintTouch TakeNextTouch()
        {
            lock (sync)
            {
                var touch = nextTouch;
                nextTouch = FingerprintTouch.Fail;
                return touch;
            }
        }
    }

    public enum FingerprintTouch
    {
        Fail,
        Ok
    }
}
