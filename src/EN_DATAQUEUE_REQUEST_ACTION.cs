namespace meltetix
{
    /// <summary>
    /// What a queued request does when it is sent.
    /// </summary>
    public enum EN_DATAQUEUE_REQUEST_ACTION { ADDREPORT, CHANGESTATE, CHANGESTATES, REMOVELASTSTATE, SENDMEDIA }
}
