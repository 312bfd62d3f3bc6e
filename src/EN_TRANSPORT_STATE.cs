namespace meltetix
{
    /// <summary>
    /// State codes of a transport detail, as the server's state table names them ("code").
    /// </summary>
    public enum EN_TRANSPORT_STATE { NULL, CAN, CARICO, COM, COMMOD, CONS, INC, INVIATO, LET, NONCOM, PARZ, PIAINV, PIAMOD, PRESSO, SUBMOD }

    public static class EN_TRANSPORT_STATEExtensions
    {
        /// <summary>
        /// The server's idState for this code, read from the state table mapped in SessionManager.
        /// Throws InvalidOperationException while the table is not loaded or has no such code.
        /// </summary>
        public static int GetID(this EN_TRANSPORT_STATE state)
        {
            return SessionManager.Instance.GetIDState(state).Value;
        }
    }
}
