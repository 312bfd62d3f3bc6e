namespace meltetix
{
    /// <summary>
    /// The "info" of a state in the state table; APPCLOSE marks the states that close a transport
    /// detail in the app.
    /// </summary>
    public enum EN_TRANSPORT_STATE_TYPE { NULL, APPCLOSE }
}
