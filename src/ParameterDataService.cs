/*
 * Implements IParameterDataService by forwarding GetParameters to another implementation supplied
 * at construction and returning its task and Outcome untouched.
 */
using System.Threading.Tasks;

namespace meltetix
{
    public class ParameterDataService : IParameterDataService
    {
        private IParameterDataService _parameterSource;

        public ParameterDataService(IParameterDataService parameterSource)
        {
            _parameterSource = parameterSource;
        }

        public Task<Outcome<ParameterModelContainer, ParameterException>> GetParameters()
        {
            return _parameterSource.GetParameters();
        }

    }
}
