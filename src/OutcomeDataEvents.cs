/*
 * Three data-call results: onlineSuccess, backupSuccess and error.
 */
namespace meltetix
{
    public enum OutcomeDataEvents { onlineSuccess, backupSuccess, error }
}
