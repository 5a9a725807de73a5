using System.IO;
using System.Linq;
using GBArchitecture.Agents;
using Xunit;

namespace GBArchitecture.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartLoadsLargeLevelWithLucasAndItsItems()
        {
            int items = File.ReadLines("Content/Levels/largeLevel.txt").Skip(2)
                .SelectMany(line => line.Split(' ')).Count(cell => int.Parse(cell) >= (int)World.GridElement.FIRST_ITEM);

            Assert.Single(fixture.StartAgents.OfType<PlayerAgent>());
            Assert.Equal(items, fixture.StartAgents.Count);
        }
    }
}
