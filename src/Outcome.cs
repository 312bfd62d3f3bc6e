namespace meltetix
{
    /// <summary>
    /// Result of a plain service call: the element on success, the error otherwise.
    /// </summary>
    public class Outcome<TElement, TError>
    {
        public OutcomeEvents Event { get; private set; }
        public TElement Element { get; private set; }
        public TError Error { get; private set; }

        public Outcome(TElement element)
        {
            Event = OutcomeEvents.success;
            Element = element;
        }

        public Outcome(TError error)
        {
            Event = OutcomeEvents.error;
            Error = error;
        }
    }

    /// <summary>
    /// Result of a call that may be served from the backup copy when the network call fails.
    /// </summary>
    public class OutcomeData<TElement, TError>
    {
        public OutcomeDataEvents Event { get; private set; }
        public TElement Element { get; private set; }
        public TError Error { get; private set; }

        public OutcomeData(TElement element, bool online)
        {
            Event = online ? OutcomeDataEvents.onlineSuccess : OutcomeDataEvents.backupSuccess;
            Element = element;
        }

        public OutcomeData(TError error)
        {
            Event = OutcomeDataEvents.error;
            Error = error;
        }

        public OutcomeData(Outcome<TElement, TError> outcome, bool online)
        {
            if (outcome.Event == OutcomeEvents.success)
            {
                Event = online ? OutcomeDataEvents.onlineSuccess : OutcomeDataEvents.backupSuccess;
                Element = outcome.Element;
            }
            else
            {
                Event = OutcomeDataEvents.error;
                Error = outcome.Error;
            }
        }
    }
}
