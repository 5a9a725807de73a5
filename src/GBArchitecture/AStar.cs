/*
 * Finds a shortest grid path for an agent with A* over the cells of World.globalWorld and writes
 * it into a queue it shares with its creator. PathfindTo clears that queue and a per-cell node
 * table. It then keeps taking the open node with the lowest distance-plus-estimate cost, expands
 * its on-grid, non-wall neighbours, and records each improved route in the table and the open
 * list. When the goal is taken off the list, ReconstructPath follows parent links back to the
 * start and enqueues the cells start first. The goal lives in a static field of the node class, so
 * every search shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GBArchitecture.Agents
{
    class AStar
    {
        //waypointsparent's waypoints queue is modified after having been passed to the constructor. DO NOT REMOVE THIS.
        public AStar(Queue<PlayerAgent.Position> waypointList)
        {
            waypoints = waypointList;
            openList = new List<AStarNode>();
        }
        /// <summary>
        /// One search node: a cell, the node it was reached from and the path length so far; Cost
        /// adds a cached estimate to the goal.
        /// </summary>
        class AStarNode
        {
            /// <summary>
            /// Static, so it is shared by every node and search; heuristics are computed lazily,
            /// after PathfindTo has set it.
            /// </summary>
            public static PlayerAgent.Position goal;
            public AStarNode parent { get; private set; }
            public PlayerAgent.Position myPosition { get; private set; }
            public float myDistance { get; private set; } //Distance traveled to get here
            private bool calculatedHeuristic;
            private float heuristicCost;
            public Status myStatus;
            public float Cost { get { return myDistance + GetHeuristicCost(); } }
            public enum Status
            {
                STATUS_NOTUSED,
                STATUS_OPENLIST,
                STATUS_CLOSEDLIST
            }
            public AStarNode()
            {
                parent = null;
                myPosition = new PlayerAgent.Position(0,0);
                myDistance = 0;
                myStatus = Status.STATUS_NOTUSED;
                calculatedHeuristic = false;
            }
            public AStarNode(int x, int y, AStarNode parent, float distance)
            {
                this.parent = parent;
                myPosition = new PlayerAgent.Position(x,y);
                myDistance = distance;
                myStatus = Status.STATUS_NOTUSED;
                heuristicCost = -1;
                calculatedHeuristic = false;
            }
            public AStarNode(PlayerAgent.Position pos, AStarNode parent, float distance)
            {
                this.parent = parent;
                myPosition = pos;
                myDistance = distance;
                myStatus = Status.STATUS_NOTUSED;
                heuristicCost = -1;
                calculatedHeuristic = false;
            }
            //the cost estimate from here to the goal, using the chebyshev distance plus some set to account for \ moves.
            public float GetHeuristicCost()
            {
                // The estimate is computed once per node and reused, so goal must not change while
                // a node is still in use.
                if(calculatedHeuristic)
                    return heuristicCost;



                float x_dist = Math.Abs(goal.x - myPosition.x);
                float y_dist = Math.Abs(goal.y - myPosition.y);
                // Diagonal steps cover the shorter axis and straight steps the rest; a gap of 3 by
                // 1 gives 1 * 1.414 + 3 - 1 = 3.414.
                heuristicCost = Math.Min(x_dist, y_dist) * 1.414213f + Math.Max(x_dist, y_dist) - Math.Min(x_dist, y_dist);
                calculatedHeuristic = true;
                return heuristicCost;
            }



            /// <summary>
            /// True when rhs should replace lhs as the best candidate: a null lhs always loses, and
            /// only a strictly lower cost wins, so among equal costs the earliest in the list is
            /// kept.
            /// </summary>
            public static bool CompareCost(AStarNode lhs, AStarNode rhs)
            {
                if (lhs == null) return true;
                return lhs.Cost > rhs.Cost;
            }

        } //end AStarNode class

        Queue<PlayerAgent.Position> waypoints;
        List<AStarNode> openList;
        AStarNode[,] nodes;

        /// <summary>
        /// Empties the shared queue and open list and allocates a fresh table sized to the world,
        /// so the world must be loaded before a search.
        /// </summary>
        private void Reset()
        {
            waypoints.Clear();
            openList.Clear();
            nodes = new AStarNode[World.globalWorld.Width, World.globalWorld.Height];
        }

        private void ReconstructPath(AStarNode end)
        {
            // Following parent links gives goal-to-start order; the stack reverses it so the queue
            // begins with the begin cell and ends with the goal.
            Stack<PlayerAgent.Position> tempStack = new Stack<PlayerAgent.Position>();
            for(; end != null; end = end.parent)
            {
                tempStack.Push(end.myPosition);
            }
            while(tempStack.Count != 0)
            {
                waypoints.Enqueue(tempStack.Pop());
            }
        }

        //Waypoints has the consistency property (admissability follows)
        public bool PathfindTo(PlayerAgent.Position begin, PlayerAgent.Position goal)
        {
            // begin must lie on the grid, because it indexes the node table directly.
            World parent = World.globalWorld;
            Reset();
            nodes[begin.x, begin.y] = new AStarNode(begin.x, begin.y, null, 0);
            nodes[begin.x, begin.y].myStatus = AStarNode.Status.STATUS_OPENLIST;
            AStarNode.goal = goal;
            openList.Add(nodes[begin.x, begin.y]);
            while (openList.Count != 0)
            {
                AStarNode nextNode = null;
                // A linear scan for the cheapest open node on every iteration.
                foreach (AStarNode node in openList)
                {
                    if (AStarNode.CompareCost(nextNode, node))
                    {
                        nextNode = node;
                    }
                }
                openList.Remove(nextNode);
                // The goal test runs when a node leaves the list, not when it is added, so a
                // cheaper route found in between still replaces it first.
                if (nextNode.myPosition == goal)
                {
                    ReconstructPath(nextNode);
                    return true;
                }
                // Offsets of the eight neighbours, straight and diagonal.
                int[] dx = new int[] { -1, -1, 0, 1, 1, 1, 0, -1 };
                int[] dy = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };
                for (int i = 0; i < dx.Length; i++)
                {
                    PlayerAgent.Position newPos = new PlayerAgent.Position(nextNode.myPosition.x + dx[i], nextNode.myPosition.y + dy[i]);
                    if (!parent.IsOffGrid(newPos.x, newPos.y))
                    {
                        if (!parent.IsWall(newPos.x, newPos.y))
                        {
                            // A diagonal step is allowed only when both orthogonal cells beside it
                            // are open: moving from (2,2) to (3,3) needs (3,2) and (2,3) free, so
                            // the path never cuts a wall corner.
                            if (Math.Abs(dx[i]) != Math.Abs(dy[i]) || !parent.IsWall(newPos.x, nextNode.myPosition.y) && !parent.IsWall(nextNode.myPosition.x, newPos.y))
                            {
                                float newDist = nextNode.myDistance;
                                // The step length comes from the length of the Position offset.
                                newDist += (newPos - nextNode.myPosition).length;
                                AStarNode oldNode = nodes[newPos.x, newPos.y];
                                AStarNode curNode = new AStarNode(newPos, nextNode, newDist);
                                if (oldNode!= null && oldNode.myStatus != AStarNode.Status.STATUS_NOTUSED)
                                {
                                    float oldCost = oldNode.Cost;
                                    float curCost = curNode.Cost;
                                    // Both nodes are on the same cell and so have the same
                                    // heuristic, so this really compares path lengths; an equal or
                                    // shorter route replaces the stored node.
                                    if (curCost > oldCost)//worse than a previous solution
                                    {
                                        continue;
                                    }
                                    else if (oldNode.myStatus == AStarNode.Status.STATUS_OPENLIST) //upgrade transfer from open to closed list (currently not used)
                                        openList.Remove(oldNode);
                                }
                                nodes[newPos.x, newPos.y] = curNode;
                                curNode.myStatus = AStarNode.Status.STATUS_OPENLIST;
                                openList.Add(curNode);
                            }                        
                        }
                    }
                }
            }

            // The open list ran out without reaching the goal; the queue stays empty after Reset.
            return false;
        }











    } //end AStar class

} //end namespace GBArchitecture.Agents
