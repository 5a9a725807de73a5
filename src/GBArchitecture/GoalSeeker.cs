/*
 * Chooses and pursues goals for one PlayerAgent from a set of needs held in status_. Each Update
 * raises the needs, and Think scores the eligible goals from the shared static list, picks the
 * best and sends the agent toward it. Act then applies that goal's effects to the needs while the
 * agent stands at the goal's spot. While the agent is selected, Draw shows the needs as bars, and
 * a left click on a bar sets that need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GBArchitecture.Agents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GBArchitecture
{
    class GoalSeeker
    {
        private void Think()
        {
            myGoals_.Clear();
            for(int i = 0; i < goals_.Count; i++)
            {
                // Only goals whose type is above LAST_CHARACTER, that are active and that are not
                // finished are considered.
                if(goals_[i].type_ > (int) GBArchitecture.World.GridElement.LAST_CHARACTER
                    && goals_[i].active_ && !goals_[i].finished_)
                    myGoals_.Add(goals_[i]);
            }
            for(int i = 0; i < myGoals_.Count; i++)
            {
                myGoals_[i].CalculatePriority(this);
            }
            // Uses Goal's own ordering; the last element is treated as the best.
            myGoals_.Sort();
            // If the current goal is still best but lowers a need that is already near zero, the
            // top two swap places so the runner-up wins; each such need triggers one swap.
            if(myGoals_.Count > 1 && activeGoal_ == myGoals_[myGoals_.Count-1])
            {
                for(int i = 0; i < activeGoal_.statusEffects_.Count; i++)
                {
                    if(activeGoal_.statusEffects_[i] < 0 && status_[i] < 0.01f)
                    {
                        Goal temp = myGoals_[myGoals_.Count - 1];
                        myGoals_[myGoals_.Count - 1] = myGoals_[myGoals_.Count - 2];
                        myGoals_[myGoals_.Count - 2] = temp;
                    }
                }
            }

            // Switching goals moves inertia between them: the old goal's base priority drops by
            // 0.5, not below 0, and the new one's rises by 0.5, not above 1, so the new choice is
            // harder to displace.
            if(myGoals_.Count > 0 && activeGoal_ != myGoals_[myGoals_.Count-1])
            {
                if (activeGoal_!=null)
                    activeGoal_.basePriority_ = Math.Max(0, activeGoal_.basePriority_-inertia_);
                activeGoal_ = myGoals_[myGoals_.Count - 1];
                activeGoal_.basePriority_ = Math.Min(1, activeGoal_.basePriority_+inertia_);
                // The target is the goal owner's cell plus the type's pathOffset; an owner at
                // (10,4) with offset (0,1) gives (10,5). Act checks the same cell.
                int x = activeGoal_.parent_.X + (int)Agent.agentStatuses_[activeGoal_.type_].pathOffset.X;
                int y = activeGoal_.parent_.Y + (int)Agent.agentStatuses_[activeGoal_.type_].pathOffset.Y;
                parent_.PathTo(x, y);
            }
        }

        private void Act()
        {
            if (activeGoal_ == null)
                return;
            int x = activeGoal_.parent_.X + (int)Agent.agentStatuses_[activeGoal_.type_].pathOffset.X;
            int y = activeGoal_.parent_.Y + (int)Agent.agentStatuses_[activeGoal_.type_].pathOffset.Y;

            // Effects apply only on that exact cell, scaled by 0.01 per update and floored at 0.
            if(parent_.X == x && parent_.Y == y)
            {
                for (int i = 0; i < (int)stats.STAT_NUM; i++)
                    status_[i] = Math.Max(0, status_[i] + activeGoal_.statusEffects_[i] * 0.01f);
            }
        }

        const int offset = 36;
        public void Update(double dt)
        {
            // Needs grow by fixed amounts per call, not scaled by dt, and are then capped at 1;
            // these four writes need at least four entries.
            status_[0] = status_[0] + 0.00012f;
            status_[1] = status_[1] + 0.00009f;
            status_[2] = status_[2] + 0.00006f;
            status_[3] = status_[3] + 0.0002f;
            for(int i = 0; i < status_.Count; i++)
            {
                status_[i] = Math.Min(status_[i], 1);
            }

            Think();
            Act();

            int cX = Mouse.GetState().X, cY = Mouse.GetState().Y;

            if (parent_.active)
            {
                if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    for (int i = 0; i < status_.Count; i++)
                    {
                        //We can factor this out if we need to
                        Rectangle rect = new Rectangle(130, 31 * i + offset, 100, 20);
                        if (rect.Contains(cX, cY))
                        {
                            // The click's position across the 100-pixel bar becomes the value: a
                            // click at x = 180 sets 0.5.
                            status_[i] = (cX - 130) / 100f;
                        }
                    }

                }
            }
        }

        public List<Goal> myGoals_;
        /// <summary>
        /// Static, so every seeker considers the same goals; World.Initialize clears it.
        /// </summary>
        public static List<Goal> goals_ = new List<Goal>();
        public List<float> status_;
        public Goal activeGoal_;
        public PlayerAgent parent_;
        private static Color color_ = Color.Linen;
        public const float inertia_ = 0.5f;
        public Texture2D bar_, back_;

        public GoalSeeker(PlayerAgent parent)
        {
            parent_ = parent;
            myGoals_ = new List<Goal>();
            status_ = new List<float>();
            for (int i = 0; i < (int)stats.STAT_NUM; i++)
                status_.Add(0);
        }

        public void Draw(Camera cam)
        {
            if (parent_.active)
            {
                string textToPrint = Agent.agentStatuses_[(int) GBArchitecture.World.GridElement.LUCAS].name;
                cam.batch.DrawString(cam.font, textToPrint, new Vector2(0,0), color_);
                // The labels line up with status_ indices 0 to 3 and with the bars drawn from y =
                // 36 in 31-pixel steps.
                cam.batch.DrawString(cam.font, "Bladder:\nBoredom:\nFatigue:\n Hunger:", new Vector2(0,31), color_);
                for (int i = 0; i < status_.Count; i++)
                {
                    cam.batch.Draw(back_, new Rectangle(130, 31 * i + offset, 100, 20), Color.White);
                    cam.batch.Draw(bar_, new Rectangle(130, 31 * i + offset, (int) (status_[i] * 100f), 20), Color.White);
                }
                cam.batch.DrawString(cam.font, "Chosen Goal: "+(activeGoal_ == null ? "" : activeGoal_.name_), new Vector2(0, 156), color_);
            }
        }

        public void LoadContent(ContentManager manager)
        {
            bar_ = manager.Load<Texture2D>("status");
            back_ = manager.Load<Texture2D>("statusBack");
        }
    }
}
