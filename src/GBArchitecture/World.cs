/*
 * Holds the level: a grid of cell codes read from a text file, the agents created from it, and
 * camera-based drawing and mouse selection. Initialize loads the map and turns every cell at or
 * above FIRST_ITEM into an agent, clearing that cell so the grid keeps only floor and walls. Each
 * Update handles selection clicks and updates all agents. Draw renders the cells and then the
 * agents, sorted so that lower rows draw later. The constructor publishes the instance in
 * globalWorld, which AStar reads, and IsWall combines grid walls with the agents' solid flags for
 * pathfinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GBArchitecture.Agents;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Text.RegularExpressions;


namespace GBArchitecture
{
    class World
    {
        
        /// <summary>
        /// Cell codes used in map files and as agent type numbers; values at or below
        /// LAST_CHARACTER create player agents.
        /// </summary>
        public enum GridElement
        {
            EMPTY = 0,
            WALL,
            FIRST_ITEM,
            /// <summary>
            /// LUCAS, FIRST_ITEM and LAST_CHARACTER share the value 2, so 2 is the only code that
            /// both counts as an item and creates a PlayerAgent.
            /// </summary>
            LUCAS = FIRST_ITEM,
            LAST_CHARACTER = FIRST_ITEM,
            FRIDGE_1,
            FRIDGE_2,
            FRIDGE_3,
            FRIDGE_4,
            BANANA,
            BED_A1,
            BED_A2,
            BED_A3,
            BED_A4,
            BED_B1,
            BED_B2,
            BED_B3,
            BED_B4,
            COUCH_1,
            COUCH_2,
            COUCH_3,
            COUCH_4,
            TOILET,
            TV,
            ARCADE_A,
            ARCADE_B,
            CASHMACHINE,
            LAMP_A,
            LAMP_B,
            TREE,
            STOOL,
            TABLE_1, //We could make a list instead, but this is more portable.
            TABLE_2,
            TABLE_3,
            TABLE_4,
            TABLE_5,
            TABLE_6,
            TABLE_7,
            TABLE_8,
            DESK_1,
            DESK_2,
            DESK_3,
            DRESSER_1,
            DRESSER_2,
            SMALLDRESSER,
            KITCHEN_1,
            KITCHEN_2,
            KITCHEN_3,
            KITCHEN_4,
            KITCHEN_5,
            KITCHEN_6,
            KITCHEN_7,
            KITCHEN_8,
            BATHROOMSINK,
            BATHTUB_1,
            BATHTUB_2,
            BATHTUB_3,
            LAST_ITEM
        };

        static class AgentCreator
        {
            public static Agent Create(int type, World parent, int x = 0, int y = 0, string overrideTexture = null)
            {
                Agent toReturn;
                // Non-player agents are stored one row above the given cell; selection and IsWall
                // allow for this offset.
                if(type <= (int) GridElement.LAST_CHARACTER)
                    toReturn = new PlayerAgent(x,y, parent);
                else
                    toReturn = new Agent(x, y-1, parent, type);
                // Indexed by type and read only when no override texture is given; a type past its
                // end would throw.
                string[] textureNames = { 
                    null,
                    null,
                    "Lucas",
                    "Fridge1",
                    "Fridge2",
                    "Fridge3",
                    "Fridge4",
                    "Banana",
                    "BedA1",
                    "BedA2",
                    "BedA3",
                    "BedA4",
                    "Couch1",
                    "Couch2",
                    "Couch3",
                    "Couch4",
                    "Toilet",
                    "TV",
                    "ArcadeA" };
                if(overrideTexture != null)
                {
                    toReturn.textureToLoad = overrideTexture;
                }
                else
                {
                    toReturn.textureToLoad = textureNames[type];
                }

                toReturn.goalCreator.SetType(type);
                return toReturn;

            }
        }

        int[,] grid;
        List<Agent> agents;
        Texture2D floor, wall;
        ContentManager contentManager;



        MouseState lastState;
        Camera currentCamera;
        Agent activeAgent;

        /// <summary>
        /// Pixels per grid cell on both axes.
        /// </summary>
        public static int BLOCK_WIDTH = 16;
        /// <summary>
        /// Set by the constructor, so the most recently created world is the one AStar searches.
        /// </summary>
        public static World globalWorld = null;
        public World()
        {
            World.globalWorld = this;
            agents = new List<Agent>();
            lastState = Mouse.GetState();
            activeAgent = null;
        }

        public void Initialize(string fileToLoad)
        {
            // An empty name falls back to default.txt, and relative names resolve under
            // Content/Levels.
            if(fileToLoad == "") fileToLoad = "default.txt";
            if(!Path.IsPathRooted(fileToLoad))
                fileToLoad = "Content/Levels/" + fileToLoad;
            agents.Clear();
            // The shared goal list is emptied before the new level is populated.
            GoalSeeker.goals_.Clear();
            LoadMap(fileToLoad);
            PopulateWorld();

        }
        void LoadMap(string fileToLoad)
        {
            // Map format: a width line, a height line, then height rows of width integers
            // separated by non-word characters, stored as grid[column, row]. For example, 3, 2, "1
            // 0 1", "0 0 1" gives a 3-by-2 grid with code 1 at (0,0), (2,0) and (2,1).
            TextReader text = new StreamReader(fileToLoad);
            int width = Convert.ToInt32(text.ReadLine());
            int height = Convert.ToInt32(text.ReadLine());
            grid = new int[width, height];
            string line;
            for(int curRow = 0; curRow < height; curRow++)
            {
                line = text.ReadLine();
                string [] split = Regex.Split(line, "\\W+");
                for(int curCol = 0; curCol < width; curCol++)
                {
                    // A row with fewer values than width throws.
                    grid[curCol, curRow] = Convert.ToInt32(split[curCol]);
                }
            }
            text.Close();
        }
        void PopulateWorld()
        {
            int width = grid.GetLength(0), height = grid.GetLength(1);
            for(int x = 0; x < width; x++)
            {
                for(int y = 0; y < height; y++)
                {
                    if(grid[x,y] >= (int) GridElement.FIRST_ITEM)
                    {
                        // The type's name from the agent table is passed as the override texture,
                        // so textureNames is not consulted here.
                        Agent tempAgent = AgentCreator.Create(grid[x,y], this, x, y, Agent.agentStatuses_[ grid[x, y] ].name);
                        // Content is loaded now only when LoadContent has already run; otherwise
                        // World.LoadContent later loads it for all agents.
                        if(contentManager != null)
                            tempAgent.LoadContent(contentManager);
                        if (tempAgent == null)
                            throw new Exception("Invalid grid element at ("+x+", "+y+"): "+grid[x,y]);
                        agents.Add(tempAgent);

                        // Clearing the cell makes it draw as floor; the item's blocking is left to
                        // its agent's flags in IsWall.
                        grid[x,y] = (int) GridElement.EMPTY;
                    }

                }
            }
        }

        public int Width
        {
            get { return grid.GetLength(0); }
        }

        public int Height
        {
            get { return grid.GetLength(1); }
        }

        public void LoadContent(ContentManager manager)
        {
            floor = manager.Load<Texture2D>("Floor");
            wall = manager.Load<Texture2D>("Wall");
            foreach(Agent agent in agents)
            {
                agent.LoadContent(manager);
            }
            contentManager = manager;
        }
        public void Update(double dT)
        {
            // The right button deselects wherever the pointer is.
            MouseState state = Mouse.GetState();
            if(activeAgent != null)
            {
                if(state.RightButton == ButtonState.Pressed)
                {
                    activeAgent.active = false;
                    activeAgent = null;
                }
            }
            // Only the press edge counts, so holding the button selects once.
            if (state.LeftButton == ButtonState.Pressed && lastState.LeftButton == ButtonState.Released)
            {
                int x = state.X, y = state.Y;
                if (currentCamera != null)
                {
                    Vector2 pos = new Vector2(x, y);
                    // Converts screen to world pixels using the camera from the last Draw; the
                    // division below then gives grid cells.
                    currentCamera.ReverseTransform(ref pos);
                    x = (int)pos.X;
                    y = (int)pos.Y;
                }
                x /= World.BLOCK_WIDTH;
                y /= World.BLOCK_WIDTH;
                if (x > 0 && x < Width && y > 0 && y < Height)
                {
                    foreach (Agent agent in agents)
                    {
                        //If there IS a child character, select the child
                        bool playerAgent = agent is PlayerAgent;
                        // Non-player agents match one row below their stored Y, the cell they came
                        // from, so an item stored at Y 4 is picked by clicking row 5. The loop
                        // continues past other agents so a PlayerAgent on the same cell wins, and
                        // it stops there.
                        if (agent.X == x && agent.Y == (playerAgent? y : y-1))
                        {
                            if (activeAgent != null)
                            {
                                activeAgent.active = false;
                            }
                            agent.active = true;
                            activeAgent = agent;
                            if(playerAgent)
                                break;
                        }
                    }
                }
            }
            foreach (Agent agent in agents)
            {
                agent.Update(dT);
            }
            // Rewrites the agent data file on every update while L is held.
            if(Keyboard.GetState().IsKeyDown(Keys.L))
            {
                Agent.SerializeAgentData();
            }
            lastState = state;
        }
        public void Draw(Camera cam)
        {
            SpriteBatch batch = cam.batch;
            // Kept for Update's mouse conversion.
            currentCamera = cam;
            int width = grid.GetLength(0), height = grid.GetLength(1);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Vector2 pos = new Vector2(x * World.BLOCK_WIDTH, y * World.BLOCK_WIDTH);
                    cam.Transform(ref pos);
                    // Any non-zero code draws as wall.
                    if (grid[x, y] == (int)GridElement.EMPTY)
                    {
                        batch.Draw(floor, pos, null, Color.White, 0, new Vector2(), cam.Zoom, SpriteEffects.None, 0);
                    }
                    else
                    {
                        batch.Draw(wall, pos, null, Color.White, 0, new Vector2(), cam.Zoom, SpriteEffects.None, 0);
                    }

                }
            }

            // Sorted every frame so lower rows draw over higher ones.
            agents.Sort(new AgentComparer());

            foreach (Agent agent in agents)
            {
                agent.Draw(cam);
            }


        }

        class AgentComparer : IComparer<Agent>
        {
            /// <summary>
            /// Orders by row, then by column, then puts a PlayerAgent after any other agent on the
            /// same cell, so the player is drawn on top.
            /// </summary>
            public int Compare(Agent lhs, Agent rhs)
            {
                if (lhs.Y != rhs.Y)
                    return lhs.Y - rhs.Y;
                if (lhs.X != rhs.X)
                    return lhs.X - rhs.X;
                if (lhs is PlayerAgent)
                    return 1;
                if (rhs is PlayerAgent)
                    return -1;
                return 0;
            }

        }
        //x and y are in grid coordinates
        public bool IsWall(int x, int y)
        {
            // Off-grid cells count as walls.
            if (IsOffGrid(x, y))
                return true;
            if (grid[x, y] == (int)GridElement.WALL)
                return true;
            foreach (Agent agent in agents)
            {
                // Because non-player agents sit one row above their map cell, bottomSolid blocks
                // that map cell and topSolid the cell above it: a fridge from map cell (5,6) is
                // stored at Y 5 and may block (5,6) and (5,5).
                if(agent.bottomSolid && agent.X == x && agent.Y == y - 1)
                    return true;
                else if(agent.topSolid && agent.X == x && agent.Y == y)
                    return true;
            }
            return false;
        }
        public bool IsOffGrid(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height)
                return true;
            return false;
        }

    }
}
