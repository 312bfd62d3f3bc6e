using System.Threading.Tasks;

namespace meltetix
{
    /**
     * Service of the app parameters
     */
    public interface IParameterDataService
    {
        Task<Outcome<ParameterModelContainer, ParameterException>> GetParameters();
    }
}
