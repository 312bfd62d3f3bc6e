/*
 * Fetches version data asynchronously, returning either a VersionModel or a ParameterException in
 * an Outcome.
 */
using System.Threading.Tasks;

namespace meltetix
{
    public interface IVersionDataService
    {
        Task<Outcome<VersionModel, ParameterException>> GetVersionData();

    }
}
