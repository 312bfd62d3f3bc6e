namespace meltetix
{
    /// <summary>
    /// Network state as the pages and interactors read it.
    /// </summary>
    public class ConnectivityStatus
    {
        public static ConnectivityStatus Instance { get; } = new ConnectivityStatus();

        private ConnectivityStatus()
        {
        }

        /// <summary>
        /// Same test as DataHandlerManager.IsConnected: the phone has internet access.
        /// </summary>
        public bool IsConnected => DataHandlerManager.Instance.IsConnected;
    }
}
