/*
 * Drives the developer console end to end. Attributed static commands and properties on this
 * class, and entries added at run time to the DevTool service, run when lines are handed to the
 * console's private input field as if typed. Results are read back from its private line buffer.
 * Both private members are reached by reflection through Field, so renaming them breaks this test.
 * The static _level and Speed keep their values for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brirario.Developer;
using DradeLio;
using UnityEngine.UI;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Developer commands and properties, typed into the command console.
    public class ConsoleTests
    {
        /// <summary>
        /// This is zero only on the first run in a process, and the assertion expects exactly one
        /// call of up_fast.
        /// </summary>
        static int _level;

        [DevCommand("Test/Up Fast")]
        static void UpFast() { _level++; }

        [DevCommand("Test/Fail")]
        static void Fail() { throw new InvalidOperationException("boom"); }

        [DevProperty("Test/Speed")]
        static int Speed { get; set; }

        [DevProperty("Test/Fixed")]
        static int Fixed { get { return 3; } }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, and the
        /// GetValue call then throws.
        /// </summary>
        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void RunsCommandsAndProperties()
        {
            DradeLio.Framework.IsDebugBuild = true;
            ServiceLocator.Flush();
            ServiceLocator.Bind<Scheduler>(BindType.Immediate);
            ServiceLocator.Bind<DevTool>(BindType.Immediate);
            var devTool = ServiceLocator.Find<DevTool>();
            int added = 0;
            // Both commands share one path, and added ends at 1, so the first registration is the
            // one kept.
            devTool.AddCommand("Level/Add One", 0, () => added++);
            devTool.AddCommand("Level/Add One", 0, () => added += 100);
            // The value is later read as "x", so the spaces around the key are trimmed.
            devTool.SetValue(" x ", 5);

            var console = Field(devTool, "_console");
            var input = (InputField)Field(console, "_inputField");
            var output = (LinkedList<string>)Field(console, "_buffer");
            // The console name is the last path part in lower case with underscores, so "up_fast"
            // reaches "Test/Up Fast". In echo, ${name} is replaced by the value, so the line
            // prints v=5 x=5.
            foreach (var line in new[] { "up_fast", "add_one", "set speed 5", "get speed", "set fixed 1", "echo v=${speed} x=${x}",
                                         "nope", "echo \"open", "fail", "help add_one", "log nowhere" })
                input.onEndEdit.Invoke(line);
            DevConsole.WriteLine("from code");

            Assert.Equal(1, _level);
            Assert.Equal(1, added);
            Assert.Equal(5, Speed);
            Assert.Equal(5, devTool.GetValue<int>("x"));
            // An unknown key gives the type's default.
            Assert.Equal(0, devTool.GetValue<int>("missing"));
            var lines = output.ToList();
            Assert.Contains("speed = 5", lines);
            // Fixed has only a getter, so set reports this line instead of throwing.
            Assert.Contains("Cannot set value of fixed", lines);
            Assert.Contains("v=5 x=5", lines);
            Assert.Contains("Unknown command: nope", lines);
            Assert.Contains("Could not terminate open string", lines);
            Assert.Contains("Error: boom", lines);
            Assert.Contains("from code", lines);
            Assert.Contains("No such context: nowhere", lines);
            ServiceLocator.Flush();
        }
    }
}
