using System;
using System.Collections.Generic;
using System.Reflection;
using GBArchitecture.Agents;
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
            for (int i = 0; i < 3; i++)
                Game.RunOneFrame();
            StartAgents = new List<Agent>(Agents());
        }

        internal static List<Agent> Agents()
        {
            return Field<List<Agent>>(World.globalWorld, "agents");
        }

        internal static T Field<T>(object owner, string name)
        {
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
