using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GBArchitecture.Agents;
using Microsoft.Xna.Framework;
using Xunit;

namespace GBArchitecture.Tests
{
    // One Game1 for every test: the game keeps static state (World.globalWorld, GoalSeeker.goals_), so the tests run serially in one collection.
    public class GameFixture : IDisposable
    {
        public Game1 Game { get; } = new Game1();
        internal List<Agent> StartAgents { get; }

        public GameFixture()
        {
            // The start level's agents are captured after three frames, before any test drops
            // another level.
            for (int i = 0; i < 3; i++)
                Game.RunOneFrame();
            // A copy, because Initialize clears the same list on each later drop.
            StartAgents = new List<Agent>(Agents());
        }

        internal static List<Agent> Agents()
        {
            return Field<List<Agent>>(World.globalWorld, "agents");
        }

        // Writes a level and drops its file on the window, as a file manager does.
        internal void Drop(params string[] rows)
        {
            string file = Path.Combine(Path.GetTempPath(), "GBArchitectureTestLevel.txt");
            // The first line is the cell count of the first row, the second the row count. Rows
            // must be single-space separated.
            File.WriteAllLines(file, new[] { rows[0].Split(' ').Length.ToString(), rows.Length.ToString() }.Concat(rows));
            // Raises the window's file-drop event through its non-public OnFileDrop, the path a
            // real drop takes.
            typeof(GameWindow).GetMethod("OnFileDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game.Window, new object[] { new FileDropEventArgs(new[] { file }) });
        }

        internal static T Field<T>(object owner, string name)
        {
            // Finds only instance fields visible on owner's runtime type. An unknown name leaves
            // GetField null, and GetValue then throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
