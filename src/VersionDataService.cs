/*
 * Implements IVersionDataService by forwarding GetVersionData to another implementation supplied
 * at construction and returning its task unchanged.
 */
using System.Threading.Tasks;

namespace meltetix
{
    public class VersionDataService : IVersionDataService
    {
        private IVersionDataService _versionSource;

        public VersionDataService(IVersionDataService versionSource)
        {
            _versionSource = versionSource;
        }

        public Task<Outcome<VersionModel, ParameterException>> GetVersionData()
        {
            return _versionSource.GetVersionData();
        }
    }
}
