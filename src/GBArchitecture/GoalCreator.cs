/*
 * Edits and displays one goal type's per-need status effects as horizontal bars. The constructor
 * registers a Goal in the static GoalSeeker.goals_ list that shares the same effects list.
 * Dragging a bar with the mouse in Update therefore changes what that Goal uses when its priority
 * is next computed. Draw renders the bars in screen coordinates, not through the camera transform,
 * and needs LoadContent to have supplied the three textures first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GBArchitecture.Agents;

namespace GBArchitecture
{
    class GoalCreator
    {
        /// <summary>
        /// Vertical pixel start of the first bar; bar i sits 31 pixels lower per row, matching the
        /// line spacing of the labels.
        /// </summary>
        private const int textOffset_ = 36;
        public int type_;
        public List<float> statusEffects_;
        public Agent parent_;
        private static Color color_ = Color.Linen;

        public Texture2D bar_;
        public Texture2D barGood_;
        public Texture2D back_;

        public GoalCreator(int type, Agent parent)
        {
            type_ = type;
            parent_ = parent;
            // This is the table's own list object, and the Goal below receives the same reference.
            statusEffects_ = GBArchitecture.Agents.Agent.agentStatuses_[type_].statuses;
            Goal g = new Goal(type_, true, statusEffects_, parent_);
            // Each GoalCreator adds exactly one Goal to the shared static list, so constructing
            // two for the same type adds two goals.
            GoalSeeker.goals_.Add(g);
        }

        public void Update(double dt)
        {
            if (this.parent_ is PlayerAgent)
                return;

            int mx = Mouse.GetState().X;
            int my = Mouse.GetState().Y;

            if (parent_.active)
            {
                if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    // Check to see if we're aiming at any of our bars
                    for (int i = 0; i < statusEffects_.Count; ++i)
                    {
                        // Uses the same rectangle that Draw uses for row i. The 200-pixel bar is
                        // centred on x = 230, so mx = 280 sets the effect to 0.5, and the two ends
                        // give -1 and 1.
                        if (new Rectangle(130, 31 * i + textOffset_, 200, 20).Contains(mx, my))
                        {
                            // Set the mouse position relative to the center of the predicted length -- with an offset of 100 pixels
                            // the prediction bar is relative to the status bar -- marked green or red depending on if the modifier is + or -

                            statusEffects_[i] = (mx - 230.0f) / 100.0f;
                        }
                    }
                }
            }
        }

        public void Draw(Camera cam)
        {
            if (parent_.active)
            {
                string goal = GBArchitecture.Agents.Agent.agentStatuses_[type_].name;
                cam.batch.DrawString(cam.font, goal, new Vector2(0, 0), color_);
                // The label lines follow the stats order, so each label lines up with the bar for
                // the same index.
                cam.batch.DrawString(cam.font, "Bladder:\nBoredom:\nFatigue:\n Hunger:", new Vector2(0, 31), color_);
			
                for (int i = 0; i < statusEffects_.Count; ++i)
                {
                    cam.batch.Draw(back_, new Rectangle(130, 31 * i + textOffset_, 200, 20), Color.White);
                    // Positive effects grow rightward from x = 230 using bar_; zero or negative
                    // ones grow leftward using barGood_. For example, -0.3 draws from x = 200 with
                    // width 30.
                    if (statusEffects_[i] > 0)
                    {
                        cam.batch.Draw(bar_, new Rectangle(230, 31 * i + textOffset_, (int)(statusEffects_[i] * 100.0f), 20), Color.White);
                    }
                    else
                    {
                        cam.batch.Draw(barGood_, new Rectangle(230 - (int)(statusEffects_[i] * -100.0f), 31 * i + textOffset_, (int)(statusEffects_[i] * -100.0f), 20), Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the edited list to another type's table entry; the Goal added by the constructor
        /// keeps its original list and type.
        /// </summary>
        public void SetType(int type)
        {
            type_ = type;
            statusEffects_ = Agent.agentStatuses_[type].statuses;
        }

        private void LoadResources()
        {
        }

        public void LoadContent(ContentManager manager)
        {
            bar_ = manager.Load<Texture2D>("status");
            barGood_ = manager.Load<Texture2D>("statusGood");
            back_ = manager.Load<Texture2D>("statusBack");
        }
    }
}
