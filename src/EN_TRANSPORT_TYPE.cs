namespace meltetix
{
    /// <summary>
    /// Type of a transport detail ("type"): C is a loading stop, U an unloading stop. L and loading
    /// are other names the code uses for the loading stop, so they share C's value.
    /// </summary>
    public enum EN_TRANSPORT_TYPE { NULL, C, U, L = C, loading = C }
}
