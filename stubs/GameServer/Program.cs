// Stand-in for the game server (placeholder until the server is written).
namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args) { return 0; }
    }
}
