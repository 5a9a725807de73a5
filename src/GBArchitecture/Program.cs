#region Using Statements
using System;
#endregion

namespace GBArchitecture
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Disposing the game after Run returns releases its graphics resources.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
