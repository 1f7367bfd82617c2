/*
 * Checks TimeSequenceActionChain with a logging Step action, then checks
 * TimeSequenceAction_ActionBefore against a character's wait gauge in a real battle. The log shows
 * that each action's Start runs before its first Update and its End runs once Update reports done.
 * The next action starts and updates within that same chain Update call. After Dispose, or once
 * every action has finished, the chain reports done and calls nothing further.
 */
using Prireto.Game;
using System.Collections.Generic;
using Xunit;

namespace Prireto.Tests
{
    public class TimeSequenceTest
    {
        /// <summary>
        /// Logs its Start, Update and End calls; Update reports done after `updates` calls.
        /// </summary>
        class Step : TimeSequenceAction
        {
            readonly string name;
            readonly List<string> log;
            int updates;

            public Step(string name, int updates, List<string> log)
            {
                this.name = name;
                this.updates = updates;
                this.log = log;
            }
            public override void Start() => log.Add(name + " start");
            public override bool Update()
            {
                log.Add(name + " update");
                // Counting down first means updates = 2 gives false and then true.
                return --updates <= 0;
            }
            public override void End() => log.Add(name + " end");
        }

        [Fact]
        public void AChainRunsItsStepsInOrder()
        {
            var log = new List<string>();
            var a = new Step("a", 2, log);
            var b = new Step("b", 1, log);
            var chain = new TimeSequenceActionChain { actions = { a, b } };

            Assert.False(chain.Update());
            Assert.Same(a, chain.GetTargetAction());
            // The second call finishes a, then starts, updates and ends b in that same call, so
            // the chain reports done.
            Assert.True(chain.Update());
            Assert.Null(chain.GetTargetAction());
            Assert.Equal(new[] { "a start", "a update", "a update", "a end", "b start", "b update", "b end" }, log);
            Assert.True(chain.Update());
            // The finished chain returns true again and logs nothing more.
            Assert.Equal(7, log.Count);
        }

        [Fact]
        public void ADroppedChainRunsNoFurtherStep()
        {
            var log = new List<string>();
            var chain = new TimeSequenceActionChain { actions = { new Step("a", 5, log), new Step("b", 1, log) } };
            chain.Update();
            // Dispose drops the rest: a gets no End and b never starts.
            chain.Dispose();
            Assert.Null(chain.GetTargetAction());
            Assert.True(chain.Update());
            Assert.Equal(new[] { "a start", "a update" }, log);
        }

        [Fact]
        public void TheChargeFillsTheGaugeUnlessLockedAndStartsOverWhenReset()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var aoi = game.Ally("琴葉葵");
                int called = 0;
                var charge = new TimeSequenceAction_ActionBefore(aoi, 2, () => called++);
                var chain = new TimeSequenceActionChain { character = aoi, actions = { charge } };

                Assert.False(chain.Update());
                // The callback runs on the first update and never again, as the final check shows.
                Assert.Equal(1, called);
                Assert.Equal("行動前待機", aoi.status.main_mode);
                Assert.Equal(10, aoi.wait_gage.max);
                Assert.Equal(1, aoi.wait_gage.value);

                // While sequence_lock holds this action, the gauge stays at 1.
                aoi.sequence_lock = charge;
                Assert.False(chain.Update());
                Assert.Equal(1, aoi.wait_gage.value);
                aoi.sequence_lock = null;

                for (int i = 2; i < 10; i++)
                {
                    // Eight more updates raise the gauge from 1 to 9.
                    Assert.False(chain.Update());
                }
                // ナイトメア sets a charging gauge back to 0.
                aoi.wait_gage.value = 0;
                for (int i = 1; i < 10; i++)
                {
                    Assert.False(chain.Update());
                }
                // After the reset, nine updates reach 9, and this tenth reaches the maximum of 10
                // and completes the charge.
                Assert.True(chain.Update());
                Assert.Equal(1, called);
            }
        }
    }
}
