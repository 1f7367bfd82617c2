using System;
using System.Collections.Generic;

namespace Prireto.Game
{
    /// <summary>
    /// One step of a chain: Start once when the chain reaches it, Update every call until it
    /// returns true, then End.
    /// </summary>
    public abstract class TimeSequenceAction
    {
        public abstract void Start();
        public abstract bool Update();
        public abstract void End();
    }

    /// <summary>
    /// Runs its actions in order and reports true once all have ended. A step that ends moves on
    /// to the next one in the same call.
    /// </summary>
    public class TimeSequenceActionChain : IDisposable
    {
        public Character.CharacterBase character;
        public List<TimeSequenceAction> actions = new List<TimeSequenceAction>();

        int index;
        bool is_started;

        public bool Update()
        {
            while (index < actions.Count)
            {
                var action = actions[index];
                if (!is_started)
                {
                    is_started = true;
                    action.Start();
                }
                if (!action.Update())
                {
                    return false;
                }
                action.End();
                is_started = false;
                index++;
            }
            return true;
        }

        /// <summary>
        /// The action now running, or null once the chain is done.
        /// </summary>
        public TimeSequenceAction GetTargetAction()
        {
            if (index < actions.Count)
            {
                return actions[index];
            }
            return null;
        }

        /// <summary>
        /// A dropped chain runs no further step; locks it left are cleared by BattleScene.LockSafeRelease.
        /// </summary>
        public void Dispose()
        {
            index = actions.Count;
        }
    }
}
