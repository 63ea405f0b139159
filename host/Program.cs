// The start: builds the game's scene in code and runs the engine stand-in's frame loop.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
