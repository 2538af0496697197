/*
 * Builds state machines with StateMachineBuilder, where Begin and End pairs nest states and Permit
 * and Ignore declare triggers. It also runs a StepSequence of recorder steps. Entry and exit
 * callbacks append to lists, so both the order and the number of calls are checked.
 */
using System;
using System.Collections.Generic;
using Brirario.Model.State;
using Brirario.Model.Steps;
using Xunit;

namespace Brirario.Tests.Framework
{
    // The state machine and step sequences.
    public class StateAndStepTests
    {
        [Fact]
        public void StateMachineMovesOnTriggers()
        {
            var seen = new List<string>();
            var machine = new StateMachineBuilder()
                .Begin("Idle").OnEntry(m => seen.Add("+Idle")).OnExit(m => seen.Add("-Idle")).Permit("Run", "go").Ignore("noop").End()
                .Begin("Run").OnEntry(m => seen.Add("+Run")).PermitReentry("again").End()
                .Build();

            // There is no current state yet, so any trigger throws.
            Assert.Throws<ApplicationException>(() => machine.Fire("go"));
            machine.MoveTo("Idle");
            // An ignored trigger runs no callbacks.
            machine.Fire("noop");
            // The exit of Idle runs before the entry of Run.
            machine.Fire("go");
            Assert.Equal(new[] { "+Idle", "-Idle", "+Run" }, seen);
            // Run permits only reentry on "again", so "go" throws here.
            Assert.Throws<ApplicationException>(() => machine.Fire("go"));
            Assert.Throws<ApplicationException>(() => machine.MoveTo("Nowhere"));
        }

        [Fact]
        public void ChildStateNeedsItsParent()
        {
            // A1 is nested inside A.
            var machine = new StateMachineBuilder()
                .Begin("A").Begin("A1").End().End()
                .Begin("B").End()
                .Build();
            machine.MoveTo("B");
            // A child state is entered only from its parent, so moving there from B throws.
            Assert.Throws<ApplicationException>(() => machine.MoveTo("A1"));
            machine.MoveTo("A");
            machine.MoveTo("A1");
        }

        class Recorder : Step
        {
            public List<string> Seen;
            public string Name;
            public override void OnEntry() { Seen.Add("+" + Name); }
            public override void OnExit() { Seen.Add("-" + Name); }
        }

        [Fact]
        public void StepsRunInOrderAndFinishOnce()
        {
            var seen = new List<string>();
            var sequence = new StepSequence();
            // Start on an empty sequence throws.
            Assert.Throws<ApplicationException>(() => sequence.Start());
            sequence.AddStep(new Recorder { Seen = seen, Name = "a" });
            // Null steps are dropped. If it counted, one Next would give a third, not 0.5.
            sequence.AddStep(null);
            sequence.AddStep(new Recorder { Seen = seen, Name = "b" });
            // Next before Start throws.
            Assert.Throws<ApplicationException>(() => sequence.Next());

            int finished = 0;
            sequence.Finish.AddListener(() => finished++);
            sequence.Start();
            sequence.Next();
            // One of the two steps is done.
            Assert.Equal(0.5f, sequence.PercentComplete);
            sequence.Next();
            // Across the three Next calls, each step exits once and Finish is raised a single
            // time; afterwards Current is null.
            sequence.Next();
            Assert.Equal(new[] { "+a", "-a", "+b", "-b" }, seen);
            Assert.Equal(1, finished);
            Assert.Null(sequence.Current);
        }
    }
}
