namespace ZomGame
{
    #if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (ZomGame  game = new ZomGame())
            {
                game.Run();
            }
        }
    }
    #endif
}
