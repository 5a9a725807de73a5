/*
 * Drives the running game through the shared fixture: each test drops its own level file, steps
 * World.globalWorld by calling Update directly, and reads private state through the fixture's
 * reflection helpers. The tests share one world, so whichever level was dropped last stays loaded
 * for the next test; only the start test reads the agents captured before any drop. The save test
 * rewrites the agent data file and puts the old value back in finally, because agentStatuses_ is
 * static and shared by every test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GBArchitecture.Agents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Xunit;
using Position = GBArchitecture.Agents.PlayerAgent.Position;

namespace GBArchitecture.Tests
{
    [Collection("Game")]
    public class GameTests
    {
        readonly GameFixture fixture;

        /// <summary>
        /// xUnit hands every class in the "Game" collection the same fixture instance.
        /// </summary>
        public GameTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        // Fridge (3) at (1,1), used from (1,2); toilet (20) at (6,1), used standing on it; Lucas (2) at (3,6).
        static readonly string[] house = {
            "1 1 1 1 1 1 1 1",
            "1 3 0 0 0 0 20 1",
            "1 0 0 0 0 0 0 1",
            "1 0 0 0 0 0 0 1",
            "1 0 0 1 1 0 0 1",
            "1 0 0 0 0 0 0 1",
            "1 0 0 2 0 0 0 1",
            "1 1 1 1 1 1 1 1" };

        [Fact]
        public void StartLoadsLargeLevelWithLucasAndItsItems()
        {
            // Skips the two header lines (width and height) and counts every cell whose value is
            // at or above FIRST_ITEM; the test expects exactly one starting agent for each such
            // cell.
            int items = File.ReadLines("Content/Levels/largeLevel.txt").Skip(2)
                .SelectMany(line => line.Split(' ')).Count(cell => int.Parse(cell) >= (int)World.GridElement.FIRST_ITEM);

            Assert.Single(fixture.StartAgents.OfType<PlayerAgent>());
            Assert.Equal(items, fixture.StartAgents.Count);
        }

        [Fact]
        public void LucasWalksToTheItemThatLowersHisHighestNeedAndUsesIt()
        {
            fixture.Drop(house);
            PlayerAgent lucas = GameFixture.Agents().OfType<PlayerAgent>().Single();
            Agent fridge = GameFixture.Agents().Single(agent => agent.goalCreator.type_ == (int)World.GridElement.FRIDGE_1);
            GoalSeeker seeker = GameFixture.Field<GoalSeeker>(lucas, "goalSeeker");
            // A hunger of 0.9 makes hunger the highest need, so the fridge, whose effect lowers
            // it, should win.
            seeker.status_[(int)stats.STAT_HUNGER] = 0.9f;

            // A short step lets the seeker choose a goal and plan waypoints before Lucas gets far.
            World.globalWorld.Update(0.01);

            Assert.Same(fridge, seeker.activeGoal_.parent_);
            // The fridge's pathOffset turns its cell into the cell Lucas stands on to use it; with
            // the fridge at (1,1) and use cell (1,2), the offset is (0,1).
            Vector2 offset = Agent.agentStatuses_[(int)World.GridElement.FRIDGE_1].pathOffset;
            Position use = new Position(fridge.X + (int)offset.X, fridge.Y + (int)offset.Y);
            Assert.Equal(use, GameFixture.Field<Queue<Position>>(lucas, "Waypoints").Last());
            // At most 20 steps of 0.4, so a Lucas who never arrives fails the next assertion
            // instead of hanging the test.
            for (int step = 0; step < 20 && new Position(lucas.X, lucas.Y) != use; step++)
                World.globalWorld.Update(0.4);
            Assert.Equal(use, new Position(lucas.X, lucas.Y));
            // Once Lucas is on the use cell, one more update must lower hunger below its current
            // value.
            float hunger = seeker.status_[(int)stats.STAT_HUNGER];
            World.globalWorld.Update(0.01);
            Assert.True(seeker.status_[(int)stats.STAT_HUNGER] < hunger);
        }

        [Fact]
        public void AStarGoesRoundWallsWithoutCuttingTheirCornersAndFailsWhenShutOut()
        {
            // Wall column x=3 blocks rows 1 to 3, so a path from (1,1) to (4,1) has to dip to row
            // 4; cell (6,3) is closed in by walls on every side.
            fixture.Drop(
                "1 1 1 1 1 1 1 1",
                "1 0 0 1 0 0 0 1",
                "1 0 0 1 0 1 1 1",
                "1 0 0 1 0 1 0 1",
                "1 0 0 0 0 1 1 1",
                "1 0 0 0 0 0 0 1",
                "1 0 0 0 0 0 0 1",
                "1 1 1 1 1 1 1 1");
            Queue<Position> waypoints = new Queue<Position>();
            AStar astar = new AStar(waypoints);

            Assert.True(astar.PathfindTo(new Position(1, 1), new Position(4, 1)));
            Position[] path = waypoints.ToArray();
            Assert.Equal(new Position(4, 1), path.Last());
            Assert.All(path, cell => Assert.False(World.globalWorld.IsWall(cell.x, cell.y)));
            Assert.Contains(path, cell => cell.y == 4);

            // The direct diagonal from (2,3) to (3,4) would cut the corner of wall (3,3), so the
            // path steps down through (2,4); the waypoints also hold the start cell.
            Assert.True(astar.PathfindTo(new Position(2, 3), new Position(3, 4)));
            Assert.Equal(new[] { new Position(2, 3), new Position(2, 4), new Position(3, 4) }, waypoints.ToArray());

            // A failed search leaves the queue empty, clearing the waypoints left by the previous
            // search.
            Assert.False(astar.PathfindTo(new Position(1, 1), new Position(6, 3)));
            Assert.Empty(waypoints);
        }

        [Fact]
        public void GoalThatLowersTheHighestNeedRanksFirst()
        {
            // Only status_ is used here, so the seeker gets no parent agent.
            GoalSeeker seeker = new GoalSeeker(null);
            seeker.status_[(int)stats.STAT_BLADDER] = 0.3f;
            seeker.status_[(int)stats.STAT_HUNGER] = 0.8f;
            Goal toilet = new Goal((int)World.GridElement.TOILET, true, new List<float> { -0.5f, 0, 0, 0 }, null);
            Goal fridge = new Goal((int)World.GridElement.FRIDGE_1, true, new List<float> { 0, 0, 0, -0.5f }, null);
            Goal table = new Goal((int)World.GridElement.TABLE_1, true, new List<float> { 0, 0, 0, 0 }, null);
            List<Goal> goals = new List<Goal> { fridge, table, toilet };

            goals.ForEach(goal => goal.CalculatePriority(seeker));
            // The table has no effect and lands first, while the fridge, which lowers the 0.8
            // need, lands last, so Sort puts the strongest goal at the end.
            goals.Sort();

            Assert.Equal(new[] { table, toilet, fridge }, goals);
        }

        [Fact]
        public void ClickOnTheScreenFindsTheTileDrawnThere()
        {
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)fixture.Game.Services.GetService(typeof(IGraphicsDeviceManager));
            Camera camera = new Camera(null, graphics, null);
            Vector2 click = new Vector2(7 * World.BLOCK_WIDTH + 3, 11 * World.BLOCK_WIDTH + 12);

            // The round trip must return the click to the same tile; dividing by BLOCK_WIDTH
            // recovers tile indices 7 and 11.
            camera.Transform(ref click);
            camera.ReverseTransform(ref click);

            Assert.Equal(7, (int)click.X / World.BLOCK_WIDTH);
            Assert.Equal(11, (int)click.Y / World.BLOCK_WIDTH);
        }

        [Fact]
        public void SaveWritesTheEditedEffectsToAgentData()
        {
            // effects is the live list inside agentStatuses_, so changing it changes what
            // SerializeAgentData writes.
            List<float> effects = Agent.agentStatuses_[(int)World.GridElement.TV].statuses;
            float boredom = effects[(int)stats.STAT_BOREDOM];
            try
            {
                effects[(int)stats.STAT_BOREDOM] = -0.25f;
                Agent.SerializeAgentData();

                using (XmlReader reader = XmlReader.Create("Content/AgentData.xml"))
                {
                    // The file is read back with IntermediateSerializer as an AgentData array
                    // indexed by grid element.
                    Agent.AgentData[] saved = IntermediateSerializer.Deserialize<Agent.AgentData[]>(reader, null);
                    Assert.Equal(-0.25f, saved[(int)World.GridElement.TV].statuses[(int)stats.STAT_BOREDOM]);
                    Assert.Equal(Agent.agentStatuses_.Length, saved.Length);
                }
            }
            finally
            {
                // The value is restored and saved again, so other tests see the original effects.
                effects[(int)stats.STAT_BOREDOM] = boredom;
                Agent.SerializeAgentData();
            }
        }

        [Fact]
        public void DroppedLevelReplacesTheWorldAndLucasSeeksOnlyItsItems()
        {
            // The house is dropped first, so the second drop has to replace a world that already
            // holds items.
            fixture.Drop(house);
            fixture.Drop(
                "1 1 1 1 1 1 1",
                "1 0 0 0 0 20 1",
                "1 2 0 0 0 0 1",
                "1 1 1 1 1 1 1");

            // Only Lucas and the toilet remain, and goals_ lists only their types, so none of the
            // house's goals carry over.
            Assert.Equal(2, GameFixture.Agents().Count);
            Assert.Equal(new[] { (int)World.GridElement.LUCAS, (int)World.GridElement.TOILET }, GoalSeeker.goals_.Select(goal => goal.type_).OrderBy(type => type));
            // (6,2) is the right border wall of the smaller level.
            Assert.True(World.globalWorld.IsWall(6, 2));
            World.globalWorld.Update(0.01);
            GoalSeeker seeker = GameFixture.Field<GoalSeeker>(GameFixture.Agents().OfType<PlayerAgent>().Single(), "goalSeeker");
            Assert.Equal((int)World.GridElement.TOILET, seeker.activeGoal_.type_);
            // The toilet is used standing on it, so the last waypoint is the toilet cell (5,1).
            Assert.Equal(new Position(5, 1), GameFixture.Field<Queue<Position>>(seeker.parent_, "Waypoints").Last());
            // The only goal stays chosen when the need it lowers is already met.
            World.globalWorld.Update(0.01);
            Assert.Equal((int)World.GridElement.TOILET, seeker.activeGoal_.type_);
        }

        [Fact]
        public void LucasKeepsLivingWithoutAPathOrAGoal()
        {
            // Lucas starts on the fridge's use cell; the toilet is walled in.
            fixture.Drop(
                "1 1 1 1 1 1 1",
                "1 3 0 1 1 1 1",
                "1 2 0 1 20 1 1",
                "1 0 0 1 1 1 1",
                "1 1 1 1 1 1 1");
            PlayerAgent lucas = GameFixture.Agents().OfType<PlayerAgent>().Single();
            // Lucas, at (1,2), already stands on the fridge's use cell, and the walled toilet at
            // (4,2) cannot be reached.
            lucas.active = true;
            World.globalWorld.Update(0.4);
            fixture.Game.RunOneFrame();
            // Drawing him and his path makes no new texture each frame.
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            // The GraphicsDevice keeps weak references to the resources it creates; an unchanged
            // count across one frame means drawing created none.
            int resources = GameFixture.Field<List<System.WeakReference>>(device, "_resources").Count;
            fixture.Game.RunOneFrame();
            Assert.Equal(resources, GameFixture.Field<List<System.WeakReference>>(device, "_resources").Count);

            // A level without items gives Lucas no goal at all.
            fixture.Drop(
                "1 1 1 1",
                "1 2 0 1",
                "1 1 1 1");
            // With no items, Lucas is the only agent; the test passes if updating and drawing him
            // throw nothing.
            GameFixture.Agents().Single().active = true;
            World.globalWorld.Update(0.4);
            fixture.Game.RunOneFrame();
        }
    }
}
