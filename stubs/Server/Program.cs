// Stands in for the company's server: the program's start (dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080).
namespace ServerStub
{
    /// <summary>
    /// Builds the server stand-in from the command line and runs it until stopped.
    /// </summary>
    internal static class Program
    {
        static void Main(string[] args)
        {
            CompanyServer.Create(args).Run();
        }
    }
}
