/*
 * A grid-walking agent that follows queued waypoints at one tile per animation frame interval and
 * draws itself sliding between tiles. Each time the accumulated time passes the current texture's
 * frame time, Update removes at most one waypoint. It picks a facing animation from the step
 * direction and snaps x and y to the new tile, recording start and end. Draw interpolates between
 * those two tiles using the same timer, then draws the remaining queued path as cyan lines and the
 * goal seeker's overlay. The waypoint queue is the same instance given to the AStar object that
 * PathTo calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GBArchitecture.Agents
{
    class PlayerAgent : Agent
    {
        private Queue<Position> Waypoints;
        /// <summary>
        /// Seconds since the last step check; reset once it exceeds the frame time, and reused by
        /// Draw as the interpolation fraction.
        /// </summary>
        double timeSinceLastMovement;
        /// <summary>
        /// True only for the interval right after a step; when it is false, Draw shows frame 0, so
        /// an idle agent does not animate.
        /// </summary>
        bool hasMoved;

        AStar astar;
        GoalSeeker goalSeeker;

        Position start;
        /// <summary>
        /// Stays null until the first waypoint is taken; until then, Draw uses start alone.
        /// </summary>
        Position end;
        Texture2D blank;

        public class Position
        {
            public int x;
            public int y;

            public float length { get { return (float)(Math.Sqrt(x*x + y*y)); } }

            /// <summary>
            /// Unit grid offsets with y growing downward, so North is (0, -1); Update compares each
            /// step's difference against them.
            /// </summary>
            public static Position North = new Position(0, -1);
            public static Position NorthEast = new Position(1, -1);
            public static Position East = new Position(1, 0);
            public static Position SouthEast = new Position(1, 1);
            public static Position South = new Position(0, 1);
            public static Position SouthWest = new Position(-1, 1);
            public static Position West = new Position(-1, 0);
            public static Position NorthWest = new Position(-1, -1);

            public Position()
            {
                x = 0;
                y = 0;
            }

            public Position(int x_, int y_)
            {
                x = x_;
                y = y_;
            }

            public static Position operator - (Position lhs, Position rhs)
            {
                return new Position(lhs.x - rhs.x, lhs.y - rhs.y);
            }

            //
            // quickly confirms that two mathematical points are the same
            //
            public static bool operator == (Position lhs, Position rhs)
            {
                // Null checks use ReferenceEquals because == would recurse into this operator. Two
                // nulls are equal and one null is not; otherwise the coordinates are compared.
                if (Object.ReferenceEquals(lhs, null) && Object.ReferenceEquals(rhs, null))
                    return true;
                if (Object.ReferenceEquals(lhs, null) && !Object.ReferenceEquals(rhs, null))
                    return false;
                if (!Object.ReferenceEquals(lhs, null) && Object.ReferenceEquals(rhs, null))
                    return false;

                return lhs.x == rhs.x && lhs.y == rhs.y;
            }
            //
            // opposite of above
            //
            public static bool operator != (Position lhs, Position rhs)
            {
                return !(lhs == rhs);
            }

            public override bool Equals(Object obj)
            {
                if (obj == null)
                    return false;

                Position p = obj as Position;
                if ((object)p == null)
                    return false;

                return (this == p);

            }

            public override int GetHashCode()
            {
 	            // Equal positions have equal x and y, so the XOR agrees with Equals; (1, 2) and
 	            // (2, 1) share hash 3.
 	            return (this.x ^ this.y);
            }
        }

        public PlayerAgent(int x, int y, World parent) : base(x, y, parent, (int)World.GridElement.LUCAS)
        {
            Waypoints = new Queue<Position>();
            timeSinceLastMovement = 0;

            astar = new AStar(Waypoints);
            goalSeeker = new GoalSeeker(this);

            start = new Position(x, y);
        }

        public void PathTo(int destX, int destY)
        {
            if (x == destX && y == destY)
                return;

            Position dest = new Position(destX, destY);
            Position source = new Position(x, y);
            astar.PathfindTo(source, dest);
        }


        public override void Update(double dT)
        {
            timeSinceLastMovement += dT;
            
            // At most one tile is taken per elapsed frame time, so walking speed follows the
            // animation; any time past the threshold is dropped by the reset.
            if (currentTexture.FrameTime < timeSinceLastMovement)
            {
                timeSinceLastMovement = 0;
                hasMoved = false;

                // Attempt to move from the heap
                if (Waypoints.Count != 0)
                {
                    Position wayPoint = Waypoints.Dequeue();
                    Position curr = new Position(x, y);
                    start = curr;
                    end = wayPoint;

                    // For adjacent tiles, diff matches one of the eight unit offsets and selects
                    // the animation name at the same index; any other diff leaves the animation
                    // unchanged.
                    Position diff = wayPoint - curr;

                    string[] strDir = {"North",
                                       "NorthEast",
                                       "East",
                                       "SouthEast",
                                       "South",
                                       "SouthWest",
                                       "West",
                                       "NorthWest"};

                    Position[] directions = {Position.North,
                                             Position.NorthEast,
                                             Position.East,
                                             Position.SouthEast,
                                             Position.South,
                                             Position.SouthWest,
                                             Position.West,
                                             Position.NorthWest
                                             };

                    for (int i = 0; i < directions.Length; ++i)
                    {
                        if (directions[i] == diff)
                        {
                            SetAnimation(strDir[i]);
                            break;
                        }
                    }

                    x = wayPoint.x;
                    y = wayPoint.y;

                    hasMoved = true;
                }
                else if (end != null)
                {
                    // With no waypoint left, start catches up to end, so the interpolation
                    // distance in Draw becomes zero and the sprite rests on the final tile.
                    start = end;
                }

            }

            base.Update(dT);
            goalSeeker.Update(dT);
        }

        public override void Draw(Camera cam)
        {

            // The sprite is drawn one tile above its grid cell. Example: start (2, 5) and end (3,
            // 5), halfway through the interval, give (2.5, 4) before scaling by BLOCK_WIDTH and
            // the camera.
            Vector2 pos = new Vector2(start.x, start.y - 1);
            if (end != null)
            {
                Vector2 dest = new Vector2(end.x, end.y - 1);

                Vector2 diff = dest - pos;

                pos += diff * (float)(timeSinceLastMovement / currentTexture.FrameTime);
            }

            pos *= World.BLOCK_WIDTH;
            
            cam.Transform(ref pos);
            // Sprite scale follows zoom because Transform only moves the position and does not
            // resize the texture.
            currentTexture.Scale = cam.Zoom;
            if (!hasMoved)
            {
                currentTexture.DrawFrame(cam.batch, 0, pos);
            }
            else
            {
                currentTexture.DrawFrame(cam.batch, pos);
            }


            Position[] temp = Waypoints.ToArray();
            Position[] pathArr = new Position[temp.Length + 1];

            // A 1x1 white texture is created lazily, once, on the first Draw, since the graphics
            // device is reached through the camera's batch.
            if (blank == null)
            {
                blank = new Texture2D(cam.batch.GraphicsDevice, 1, 1);
                blank.SetData(new[] { Color.White });
            }

            // pathArr holds the current tile followed by every queued waypoint, so Waypoints.Count
            // segments connect consecutive entries, each running from tile centre to tile centre.
            pathArr[0] = new Position(x, y);
            for (int i = 0; i < temp.Length; ++i)
            {
                pathArr[i + 1] = temp[i];
            }

            for (int i = 0; i < Waypoints.Count; ++i)
            {
                Vector2 pos1 = new Vector2(pathArr[i].x * World.BLOCK_WIDTH + World.BLOCK_WIDTH/2, pathArr[i].y * World.BLOCK_WIDTH + World.BLOCK_WIDTH/2);
                Vector2 pos2 = new Vector2(pathArr[i + 1].x * World.BLOCK_WIDTH + World.BLOCK_WIDTH/2, pathArr[i + 1].y * World.BLOCK_WIDTH + World.BLOCK_WIDTH/2);

                cam.Transform(ref pos1);
                cam.Transform(ref pos2);

                DrawLine(cam.batch, blank, 1, Color.Cyan, pos1, pos2);
            }

            goalSeeker.Draw(cam);

        }

        /// <summary>
        /// Draws a line by stretching a 1x1 texture to (length, width) and rotating it by the atan2
        /// angle about its top-left corner, which is placed at point1.
        /// </summary>
        public void DrawLine(SpriteBatch batch, Texture2D blank, float width, Color color, Vector2 point1, Vector2 point2)
        {
            var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            var length = Vector2.Distance(point1, point2);

            batch.Draw(blank, point1, null, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);
        }

        public override void LoadContent(ContentManager manager)
        {
            goalSeeker.LoadContent(manager);
            base.LoadContent(manager);
        }
    }
}
