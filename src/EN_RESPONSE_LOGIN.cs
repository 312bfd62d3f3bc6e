namespace meltetix
{
    /// <summary>
    /// Login answer code passed along with a login error.
    /// </summary>
    public enum EN_RESPONSE_LOGIN { NULL }
}
