/*
 * Runs every action chain once per frame and drops each chain whose `Update` returns true.
 */
using System.Collections.Generic;

namespace Prireto.Game
{
    public class TimeSequenceManager
    {
        public List<TimeSequenceActionChain> action_chains = new List<TimeSequenceActionChain>();

        public TimeSequenceManager()
        {

        }
        public void Update()
        {
            var remove_chains=new List<TimeSequenceActionChain>();
            foreach (var ac in action_chains)
            {
                if (ac.Update())
                {
                    remove_chains.Add(ac);
                }
            }
            // Finished chains are removed after the loop, because changing `action_chains` inside
            // the `foreach` would throw.
            foreach(var r_ac in remove_chains)
            {
                action_chains.Remove(r_ac);
            }
        }
    }
}
