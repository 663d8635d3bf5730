/*
 * Tests AWInvoker.AWInvoke end to end by sending it commands that name static methods of this
 * class, with fields split by (char)1 and arguments by (char)2. Each test calls through Invoke,
 * which closes every open form on each timer tick, so a dialog shown by AWInvoke is dismissed and
 * recorded rather than left open. The dialog flag separates error replies from normal ones.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AWNetInvoker.Tests
{
    public class AWInvokerTests
    {
        /// <summary>
        /// Field separates the type name, the method name and the argument block; Arg separates the
        /// arguments inside that block.
        /// </summary>
        const char Field = (char)0x0001, Arg = (char)0x0002;
        static readonly string ThisType = typeof(AWInvokerTests).AssemblyQualifiedName;

        public static string Echo(string[] args, out string count)
        {
            // count stays null when no arguments arrive, so the out field of the reply is empty,
            // as CommandWithoutArgumentsPassesNull expects.
            count = args?.Length.ToString();
            return args == null ? "null" : string.Join(",", args);
        }

        public static string Throw(string[] args, out string text)
        {
            throw new InvalidOperationException("inner");
        }

        // Calls AWInvoke, closing any dialog it shows; dialog tells whether one was shown.
        static string Invoke(string command, out bool dialog)
        {
            bool shown = false;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms first, because closing a form removes it from
                    // Application.OpenForms while the loop runs.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown = true;
                        form.Close();
                    }
                };
                timer.Start();
                string reply = AWInvoker.AWInvoke(command);
                // shown is only true if a tick closed a form during the AWInvoke call.
                dialog = shown;
                return reply;
            }
        }

        [Fact]
        public void RepliesReturnValueAndOutValue()
        {
            // The reply is the return value, Field, the out value, Field: "a,b" then the count
            // "2".
            Assert.Equal("a,b" + Field + "2" + Field, Invoke(ThisType + Field + "Echo" + Field + "a" + Arg + "b", out bool dialog));
            Assert.False(dialog);
        }

        [Fact]
        public void EmptyCommandRepliesMinusOneWithoutDialog()
        {
            Assert.Equal("-1" + Field, Invoke("", out bool dialog));
            Assert.False(dialog);
        }

        [Fact]
        public void CommandWithoutArgumentsPassesNull()
        {
            Assert.Equal("null" + Field, Invoke(ThisType + Field + "Echo", out _));
        }

        [Fact]
        public void UnknownTypeOrMethodRepliesCannotLoad()
        {
            Assert.Equal("Cannot load assembly No.Such", Invoke("No.Such" + Field + "Echo", out bool dialog));
            Assert.True(dialog);
            Assert.Equal("Cannot load method Missing", Invoke(ThisType + Field + "Missing", out dialog));
            Assert.True(dialog);
        }

        [Fact]
        public void ExceptionsReplyWithInnermostMessage()
        {
            Assert.Equal("Exception : inner", Invoke(ThisType + Field + "Throw", out bool dialog));
            Assert.True(dialog);
            // A command with a single field and no separator fails with the
            // IndexOutOfRangeException message.
            Assert.Equal("Exception : " + new IndexOutOfRangeException().Message, Invoke("only one field", out dialog));
            Assert.True(dialog);
        }
    }
}
