// Stand-in for the client's main executable, a separate program that is not in this repo.
// It only carries a file version: its fourth part (42) is the version code that
// UpdateHelper.InitRegistry reads.
namespace Elvidor.Stubs
{
    internal static class Program
    {
        private static void Main()
        {
        }
    }
}
