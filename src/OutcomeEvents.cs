/*
 * Two-valued result, success or error, with no split by data source.
 */
namespace meltetix
{
    public enum OutcomeEvents { success, error }
}
