using GarriVel.Utilities;

namespace AlienLights.Tests
{
    /// <summary>
    /// Lets a test act as another process of the suite: "set NAME" signals a named event.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "set")
                new NamedEvent(args[1], false, false).Set();
        }
    }
}
