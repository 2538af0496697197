// The start: the host's part, then the program's own AppRunner (filled in as the parts come into the build).
namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("start: nothing is in the build yet");
            return 0;
        }
    }
}
