/*
 * Steps for timed action chains. Each `Update` returns true when its step is done.
 * `TimeSequenceAction_ActionDamage` locks its owner and targets through `sequence_lock`, fills in
 * targets and owner on the chain's target and owner actions, and runs a nested chain until it
 * finishes. The wait steps move the character's `wait_gage`, and they pause while the character
 * holds a lock.
 */
using System;
using System.Collections.Generic;

namespace Prireto.Game
{
    /// <summary>
    /// Locks the owner and all targets through `sequence_lock`, all or nothing, before running the
    /// nested `action_chain`. `End` releases the locks.
    /// </summary>
    public class TimeSequenceAction_ActionDamage : TimeSequenceAction
    {
        public Character.CharacterBase character;
        string target_command;
        TimeSequenceActionChain action_chain;
        Scene.BattleScene battle_scene;
        public Step step;
        public List<Character.CharacterBase> targets = new List<Character.CharacterBase>();

        public TimeSequenceAction_ActionDamage(Scene.BattleScene battle_scene, Character.CharacterBase character, string target_command, TimeSequenceActionChain action_chain)
        {
            this.battle_scene = battle_scene;
            this.character = character;
            this.target_command = target_command;
            this.action_chain = action_chain;
        }
        public override void Start()
        {
            character.is_action_front_step = true;
            character.SetMode("行動中", 0, 0);
        }
        public override bool Update()
        {
            // While another action holds this character's lock, the step just waits; no state
            // changes.
            if (character.sequence_lock != null && character.sequence_lock != this)
            {
                return false;
            }

            switch (step)
            {
                case Step.LockBefore:
                    List<Character.CharacterBase> lock_targets = new List<Character.CharacterBase>();
                        lock_targets.Add(character);
                    targets = battle_scene.character_manager.GetCharacters(character, target_command);
                    // If any target is locked by another action, nothing is locked this frame and
                    // the whole step retries next frame. This keeps any two damage actions from
                    // holding the same character.
                    bool is_enable = true;
                    foreach (var tar in targets)
                    {
                        // Null results from `GetCharacters` are skipped here. They stay in
                        // `targets`, which `End` also walks.
                        if (tar == null)
                        {
                            continue;
                        }
                        if (tar.sequence_lock == null)
                        {
                            lock_targets.Add(tar);
                        }
                        else if (tar.sequence_lock!=this)
                        {
                            is_enable = false;
                        }
                    }
                    if (is_enable)
                    {
                        Console.WriteLine($"lock start --- {GetHashCode()}");
                        foreach (var tar in lock_targets)
                        {
                            tar.sequence_lock = this;
                        }

                        // The chosen targets and the owner are handed to the chain's
                        // `TimeSequenceAction_TargetAction` and `TimeSequenceAction_OwnerAction`
                        // steps. If this runs before their `Start`, their callbacks get these
                        // values rather than null.
                        foreach (var act in action_chain.actions)
                        {
                            if (act is TimeSequenceAction_TargetAction)
                            {
                                ((TimeSequenceAction_TargetAction)act).targets = targets;
                            }
                            else if (act is TimeSequenceAction_OwnerAction)
                            {
                                ((TimeSequenceAction_OwnerAction)act).owner = character;
                            }
                        }
                        step = Step.Action;

                        // The recursive call runs the first `Action` step in the same frame the
                        // locks are taken. It goes no deeper, because `step` is now `Action`.
                        return Update();
                    }
                    break;
                case Step.Action:
                    // A true result means the nested chain finished, which finishes this step.
                    if (action_chain.Update())
                    {
                        return true;
                    }
                    break;
                // Nothing happens after `End` has run; the step keeps returning false.
                case Step.LockEnd:

                    break;
            }

            return false;
        }
        public enum Step
        {
            LockBefore,
            Action,
            LockEnd,
        }

        /// <summary>
        /// Releases the owner's lock and every target's lock, then marks the step finished.
        /// </summary>
        public override void End()
        {
            Console.WriteLine($"lock end --- {GetHashCode()}");
            character.sequence_lock = null;
            foreach (var tar in targets)
            {
                // Any exception while clearing a target's lock, such as on a null entry, is caught
                // and ignored, so the other targets still get released.
                try
                {
                    tar.sequence_lock = null;
                }
                catch
                {

                }
            }
            character.is_action_front_step = false;
            step = Step.LockEnd;
        }
    }

    /// <summary>
    /// One-shot step: the callback runs on `Start` and the step ends on its first `Update`.
    /// </summary>
    public class TimeSequenceAction_Action : TimeSequenceAction
    {
        private Action action;

        public TimeSequenceAction_Action(Action action)
        {
            this.action = action;
        }
        public override void Start()
        {
            action.Invoke();
        }
        public override bool Update()
        {
            return true;
        }
        public override void End()
        {

        }
    }
    public class TimeSequenceAction_TargetAction : TimeSequenceAction
    {
        private Action<List<Character.CharacterBase>> action;
        public List<Character.CharacterBase> targets;

        public TimeSequenceAction_TargetAction(Action<List<Character.CharacterBase>> action)
        {
            this.action = action;
        }
        public override void Start()
        {
            // `targets` is whatever `TimeSequenceAction_ActionDamage` assigned, and stays null if
            // nothing did.
            action.Invoke(this.targets);
        }
        public override bool Update()
        {
            return true;
        }
        public override void End()
        {

        }
    }
    public class TimeSequenceAction_OwnerAction : TimeSequenceAction
    {
        private Action<Character.CharacterBase> action;
        public Character.CharacterBase owner;

        public TimeSequenceAction_OwnerAction(Action<Character.CharacterBase> action)
        {
            this.action = action;
        }
        public override void Start()
        {
            // `owner` is set by `TimeSequenceAction_ActionDamage` the same way as `targets` above.
            action.Invoke(this.owner);
        }
        public override bool Update()
        {
            return true;
        }
        public override void End()
        {

        }
    }
    /// <summary>
    /// Counts `timer` down once per `Update` and finishes when it goes below zero. Timer 3 gives 2,
    /// 1, 0, -1, so it finishes on the 4th `Update`, or `timer` + 1 calls.
    /// </summary>
    public class TimeSequenceAction_Waite : TimeSequenceAction
    {
        private int timer;
        public TimeSequenceAction_Waite(int timer)
        {
            this.timer = timer;
        }
        public override void Start()
        {

        }
        public override bool Update()
        {
            timer--;
            if (timer < 0)
            {
                return true;
            }
            return false;
        }
        public override void End()
        {

        }
    }
    /// <summary>
    /// Fills the character's wait gauge before an action; the callback runs on Start.
    /// </summary>
    public class TimeSequenceAction_ActionBefore : TimeSequenceAction
    {
        Character.CharacterBase character;
        int timer;
        Action action;

        public TimeSequenceAction_ActionBefore(Character.CharacterBase character, int timer, Action action)
        {
            this.character = character;
            this.timer = timer;
            this.action = action;
        }
        public override void Start()
        {
            // The mode is set before the callback runs, so the callback sees the character already
            // waiting.
            character.SetMode("行動前待機", timer, 0);
            action.Invoke();
        }
        public override bool Update()
        {
            // As in ActionAfter, the gauge does not move while the character is locked.
            if (character.sequence_lock != null)
            {
                return false;
            }
            character.wait_gage.value++;
            // Finishes on the frame the gauge reaches `max`.
            return character.wait_gage.value >= character.wait_gage.max;
        }
        public override void End()
        {

        }
    }
    /// <summary>
    /// Drains the character's wait gauge after an action, then returns the character to "入力待ち" in
    /// `End`.
    /// </summary>
    public class TimeSequenceAction_ActionAfter : TimeSequenceAction
    {
        Character.CharacterBase character;
        int timer;

        public TimeSequenceAction_ActionAfter(Character.CharacterBase character, int timer)
        {
            this.character = character;
            this.timer = timer;
        }
        public override void Start()
        {
            // `timer` is passed as both numbers to `SetMode`; `Update` then counts
            // `wait_gage.value` down from whatever that leaves.
            character.SetMode("行動後待機", timer, timer);
        }
        public override bool Update()
        {
            if(character.sequence_lock != null)
            {
                return false;
            }
            character.wait_gage.value--;
            // Finishes only once the value goes below zero, so a gauge at 0 still takes one more
            // frame.
            if (character.wait_gage.value < 0)
            {
                return true;
            }
            return false;
        }
        public override void End()
        {
            character.SetMode("入力待ち", 10, 10);
        }
    }
}
