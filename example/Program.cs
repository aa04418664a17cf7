// The host's part of the start (see README): it will register the game's scenes and run frames
// once the Unity stand-in and the game's scene scripts are in the build.
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("The host needs the game's scene scripts in the build (see README).");
        return 0;
    }
}
