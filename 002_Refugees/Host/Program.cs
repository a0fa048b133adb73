// The start: a console program that does the Unity engine's part for the game's scripts.
namespace Refugees.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
