namespace meltetix
{
    /// <summary>
    /// Sending state of a queued request; a new request is TOSEND.
    /// </summary>
    public enum EN_DATAQUEUE_REQUEST_STATE { TOSEND, SENDING, SENTOK, ERRSENT }
}
