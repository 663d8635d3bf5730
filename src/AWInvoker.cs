/*
 * Exposes one static entry point that runs a static .NET method named by a delimited string and
 * hands its result back as delimited text. AWInvoke splits its input on the 0x01 character into a
 * type name, a method name and an optional argument field, which is split again on 0x02. It then
 * looks up the type and method by reflection and invokes the method with a fixed two-slot argument
 * array. The return value and any out value are packed back into a 0x01-terminated string.
 * Failures show a modal error dialog and return a plain message instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AWNetInvoker
{
    /// <summary>
    /// Contract for a helper object held in the VstaHelper field, declaring start, stop, run,
    /// script-call and IDE-visibility operations.
    /// </summary>
    public interface IAWVstaInterface
    {
        void InitializeVSTA();
        void CloseVSTA();
        void Go();
        int InvokeScriptMethod(string input, out string output);
        bool ShowIDE(bool bShow);
    }
    public class AWInvoker
    {
        // AWVstaHost helper instance.
        static IAWVstaInterface VstaHelper = null;
        // Dictionary of methods.
        static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        static string GetRootPath()
        {
            StringBuilder builder = new StringBuilder(260);
            return builder.ToString();
        }
        public static string AWInvoke(string s)
        {
            // Returned value of the function.
            string returnValue = "-1" + (char)0x0001;

            if (s == string.Empty)
            {
                return returnValue;
            }

            // Type name.
            string typeName = "";

            // Method name.
            string methodName = "";

            // The parsed arguments.
            object[] arguments = null;

            try
            {
                // Parse the passed string.
                // Split the passed string
                string[] inputs = s.Split((char)0x0001);

                // With no 0x01 separator, inputs[1] throws IndexOutOfRangeException, which the
                // catch below turns into an "Exception : ..." result.
                typeName = inputs[0];
                methodName = inputs[1];

                // There are inputs arguments.
                arguments = new object[2];
                // With no argument field, slot 0 stays null, so the target still receives two
                // parameters.
                if (inputs.Length > 2)
                {
                    // Split again with (char)0x02.
                    arguments[0] = inputs[2].Split((char)0x0002);
                }

                // Moudle Path.
                string dllPath = Assembly.GetExecutingAssembly().Location;
                // Finish assembly path constructing.
                System.IO.Path.GetFullPath(
                    System.IO.Path.Combine(
                        System.IO.Path.GetDirectoryName(dllPath),
                        "."
                    )
                );

                // Type.GetType needs an assembly-qualified name unless the type lives in this
                // assembly or mscorlib.
                Type t = Type.GetType(typeName);
                if (t == null)
                {
                    MessageBox.Show("Cannot load assembly " + typeName,
                        "Error in load assembly",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return "Cannot load assembly " + typeName;
                }
                MethodInfo method = t.GetMethod(methodName);
                if (method != null)
                {
                    // The null target means only static methods can be called, and the two-element
                    // array means the target must take exactly two parameters; reflection writes a
                    // by-ref or out second parameter back into arguments[1].
                    object reVal = method.Invoke(null, arguments);

                    returnValue = string.Format("{0}" + (char)0x0001, reVal);
                    // Out argument.
                    if (arguments.Length > 1 &&
                        arguments[1] != null)
                    {
                        returnValue += string.Format("{0}" + (char)0x0001, arguments[1]);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Cannot load method " + methodName,
                        "Error in load method",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    return "Cannot load method " + methodName;
                }

            }
            catch (Exception ex)
            {
                // Get the inner exception.
                Exception innerEx = ex;
                // Reflection wraps the callee's exception in TargetInvocationException. The dialog
                // and the returned text both use the innermost message.
                while (innerEx.InnerException != null)
                {
                    innerEx = innerEx.InnerException;
                }
                System.Windows.Forms.MessageBox.Show(innerEx.Message,
                    "Exception in call method " + typeName + "-" + methodName,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);

                // Error results carry no 0x01 separators, unlike success and empty-input results,
                // so callers can tell them apart.
                return string.Format("Exception : {0}", innerEx.Message);
            }

            return returnValue;
        }

    }
}
