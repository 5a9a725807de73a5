/*
 * Defines the four agent needs as array indices and a Goal that scores itself against an agent's
 * current need levels. CalculatePriority combines a GoalSeeker's status values with the goal's own
 * per-need effects into currentPriority_. CompareTo orders goals by that score in ascending order,
 * so the highest-scoring goal sorts last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GBArchitecture
{
    enum stats
    {
        STAT_BLADDER,
        STAT_BOREDOM,
        STAT_FATIGUE,
        STAT_HUNGER,
        /// <summary>
        /// STAT_NUM is the count of needs, not a need itself.
        /// </summary>
        STAT_NUM
    }

    class Goal : IComparable
    {
        public enum GoalType
        {
            TYPE_TOILET,
            TYPE_ENTERTAINMENT,
            TYPE_REST,
            TYPE_FOOD,
	        TYPE_NUM
        }

        public string name_;

        public int type_;
        
        public bool active_;
        public bool finished_;
        public float basePriority_;
        public float currentPriority_;
        public bool selected_;

        /// <summary>
        /// Indexed by stats; the list is held by reference, so changes made to it elsewhere alter
        /// this goal's next computed priority.
        /// </summary>
        public List<float> statusEffects_;

        public Agents.Agent parent_;

        public Goal(int type, bool active, List<float> statusEffects, Agents.Agent parent)
        {
            type_ = type;
            // The name and base priority come from the shared per-type table at index type.
            name_ = Agents.Agent.agentStatuses_[type_].name;

            active_ = active;

            finished_ = false;
				
            basePriority_ = Agents.Agent.agentStatuses_[type_].basePriority;
            currentPriority_ = 0.0f;

            selected_ = false;

            statusEffects_ = statusEffects;

            parent_ = parent;
        }

        //
        // Calculates the new priority of this goal given the agents status varibales
        // 
        //When using status effect is confusing -- make sure to remember in zero is great (true) and one is awful (false)
        //So if you want to lower the goals status effects -- you have to make the status vars larger
        public void CalculatePriority(GoalSeeker gs)
        {
            float bladder = gs.status_[(int)stats.STAT_BLADDER] + statusEffects_[(int)stats.STAT_BLADDER];
            float boredom = gs.status_[(int)stats.STAT_BOREDOM] + statusEffects_[(int)stats.STAT_BOREDOM];
            float fatigue = gs.status_[(int)stats.STAT_FATIGUE] + statusEffects_[(int)stats.STAT_FATIGUE];
            float hunger = gs.status_[(int)stats.STAT_HUNGER] + statusEffects_[(int)stats.STAT_HUNGER];

            bladder = Math.Max(0.01f, Math.Min(1.0f, bladder));
            boredom = Math.Max(0.01f, Math.Min(1.0f, boredom));
            fatigue = Math.Max(0.01f, Math.Min(1.0f, fatigue));
            hunger = Math.Max(0.01f, Math.Min(1.0f, hunger));

            // After each sum is clamped to [0.01, 1], subtracting it from 1.1 gives [0.1, 1.09],
            // so a need near zero contributes most. Example: status 0.5 plus effect 0.2 is 0.7,
            // which gives 0.4; four such factors multiply to 0.0256 before basePriority_ is added.
            bladder = 1.1f - bladder;
            boredom = 1.1f - boredom;
            fatigue = 1.1f - fatigue;
            hunger = 1.1f - hunger;

            this.currentPriority_ = (bladder*boredom*fatigue*hunger) + this.basePriority_;
        }
        
        int IComparable.CompareTo(Object obj)
        {
            // Expects obj to be a Goal, since rhs is used without a null check.
            Goal rhs = obj as Goal;
            if (this.currentPriority_ < rhs.currentPriority_)
                return -1;
            if (this.currentPriority_ > rhs.currentPriority_)
                return 1;

            return 0;
        }
    }
}
