/*
 * Base class for everything placed in the world: a grid position, a set of named animations, and a
 * goal creator that is updated and drawn along with the agent. Per-type settings come from a
 * static AgentData table, read from Content/AgentData.xml when the class is first used and indexed
 * by the type number passed to the constructor. LoadContent builds one AnimatedTexture per listed
 * animation and must run before Update or Draw, because both use the current texture.
 */
using System.Collections.Generic;
using AnimatedSprite;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using System.Xml;
using Microsoft.Xna.Framework;

namespace GBArchitecture.Agents
{
    class Agent
    {
        /// <summary>
        /// One entry of the type table, in the shape that is read from and written to the XML file.
        /// </summary>
        public class AgentData
        {
            public string name{get; set;}
            public List<float> statuses { get; set; }
            public float basePriority;
            public Vector2 pathOffset;
            /// <summary>
            /// Copied into each agent; World.IsWall makes bottomSolid block the cell below the
            /// agent and topSolid block the agent's own cell.
            /// </summary>
            public bool topSolid, bottomSolid;
            public List<AgentAnimation> animations;
            public class AgentAnimation
            {
                public string animationName { get; set; }
                public string textureFile { get; set; }
                public int numFrames { get; set; }
                public int framesPerSecond { get; set; }
                public AgentAnimation(){}
            };
            public AgentData()
            {
                name = "noName";
                statuses = new List<float>();
                basePriority = 0.0f;
                pathOffset = new Vector2(0,0);
                topSolid = false;
                bottomSolid = false;
                animations = new List<AgentAnimation>();
            }
        };
        public string textureToLoad{get; set;}

        protected int x, y;     //position
        protected World parent;        //world
        protected Dictionary<string, AnimatedTexture> textures;  //for animation
        protected AnimatedTexture currentTexture;
        public GoalCreator goalCreator;

        /// <summary>
        /// Indexed by type number and shared by all agents; GoalSeeker and World read it as well.
        /// </summary>
        public static AgentData[] agentStatuses_;
        public int X { get { return x; } }
        public int Y { get { return y; } }
        public bool topSolid, bottomSolid;
        public bool active;
        static Agent()
        {
            // If this read throws, the static constructor fails and every later use of Agent
            // raises a TypeInitializationException.
            using(XmlReader reader = XmlReader.Create("Content/AgentData.xml"))
            {
                agentStatuses_ = IntermediateSerializer.Deserialize<AgentData[]>(reader, null);
            }
        }
        public Agent(int x, int y, World parent, int type)
        {
            this.x = x;
            this.y = y;
            this.parent = parent;
            this.textureToLoad = "defaultAgent";
            this.textures = new Dictionary<string, AnimatedTexture>();
            this.goalCreator = new GoalCreator(type, this);
            // type must be a valid index into agentStatuses_.
            topSolid = agentStatuses_[type].topSolid;
            bottomSolid = agentStatuses_[type].bottomSolid;
            active = false;
        }

        protected void SetAnimation(string which)
        {
            // Throws KeyNotFoundException for a name that LoadContent did not load.
            currentTexture = textures[which];
        }

        public virtual void Update(double dT)
        {
            currentTexture.UpdateFrame((float)dT);
            goalCreator.Update(dT);
        }
        public virtual void Draw(Camera cam)
        {
            // Converts the grid cell to world pixels, using BLOCK_WIDTH on both axes; the camera
            // then maps the point to the screen, and its zoom scales the sprite.
            Vector2 temp = new Vector2(x * World.BLOCK_WIDTH, y * World.BLOCK_WIDTH);
            cam.Transform(ref temp);
            currentTexture.Scale = cam.Zoom;
            currentTexture.DrawFrame(cam.batch, temp);
            goalCreator.Draw(cam);
        }
        public virtual void LoadContent(ContentManager manager)
        {
            //It's easy to change how this works if I need to, as I made the data a separate file.
            foreach(AgentData.AgentAnimation animation in agentStatuses_[goalCreator.type_].animations)
            {
                AnimatedTexture anim = new AnimatedTexture(new Vector2(), 0, 1, 0);
                anim.Load(manager, animation.textureFile, animation.numFrames, animation.framesPerSecond);
                textures[animation.animationName] = anim;
                // The first animation in the list becomes the starting one; the others are reached
                // only through SetAnimation.
                if (currentTexture == null)
                {
                    currentTexture = anim;
                }
            }
            goalCreator.LoadContent(manager);
        }
        public static void SerializeAgentData()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create("Content/AgentData.xml", settings))
            {
                // Writes the in-memory table back over the same file the static constructor reads.
                IntermediateSerializer.Serialize<AgentData[]>(writer, agentStatuses_, null);
            }
        }
    }
}
