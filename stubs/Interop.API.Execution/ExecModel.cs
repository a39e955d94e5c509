// Stand-in helper for the test engine's executions: how an execution reads the sequence file model and runs a step.
using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    internal static class ExecModel
    {
        internal static string FilePath(SequenceFile file) => file == null ? "" : file.Path;

        internal static string FileDisplayName(SequenceFile file) => file == null ? "" : file.DisplayName;

        internal static Sequence FindSequence(SequenceFile file, string name) => file.SequenceNameExists(name) ? file.GetSequenceByName(name) : null;

        internal static PropertyObject Globals(Engine engine) => engine.Globals;

        internal static int NumSteps(Sequence seq, StepGroups group) => seq.GetNumSteps(group);

        internal static Step GetStep(Sequence seq, int index, StepGroups group) => seq.GetStep(index, group);

        internal static Module GetModule(Step step) => step.Module;

        internal static PropertyObject SequenceLocals(Sequence seq) => seq.Locals;

        internal static PropertyObject SequenceParameters(Sequence seq) => seq.Parameters;

        internal static PropertyObject FileGlobals(SequenceFile file) => file?.FileGlobalsDefaultValues;

        internal static string SequenceName(Sequence seq) => seq == null ? "" : seq.Name;

        internal static string StepName(Step step) => step == null ? "" : step.Name;

        internal static PropertyObject StepObject(Step step) => step;

        // A run-time copy of a sequence's variables, so that a run does not change the edited file.
        internal static PropertyObject RuntimeCopy(PropertyObject source, string name)
        {
            PropertyObject copy = source == null ? new PropertyObject() : source.Clone("", 0);
            copy.mName = name;
            return copy;
        }

        // The step as one run sees it: a copy, so that values the run writes stay out of the edited file. It keeps
        // its place (parent) so that it still knows its sequence.
        internal static Step RuntimeCopy(Step step)
        {
            var copy = (Step)step.Clone("", 0);
            copy.mParent = step.mParent;
            return copy;
        }

        // A second name for an object that belongs elsewhere: it shares the object's sub-properties and elements,
        // so that values read and written through it are the object's own.
        internal static PropertyObject Named(PropertyObject target, string name)
        {
            return new PropertyObject
            {
                mName = name,
                mTarget = target,
                mValueType = target.mValueType,
                mElementType = target.mElementType,
                mIsArray = target.mIsArray,
                mTypeName = target.mTypeName,
                mSubs = target.mSubs,
                mElements = target.mElements,
                mLower = target.mLower,
                mUpper = target.mUpper,
                mAttributes = target.mAttributes
            };
        }

        // Runs a step that calls no sequence: precondition, pre-expression, the step type's own work, post-expression
        // and status expression, evaluated in the sequence context. A false precondition skips the step.
        internal static string RunStepExpressions(SequenceContext ctx, Step step, Execution execution)
        {
            string pre = step.Precondition;
            if (!string.IsNullOrWhiteSpace(pre) && !PropertyObject.ToBool(ExpressionEvaluator.Evaluate(pre, ctx)))
            {
                return "Skipped";
            }
            Eval(ctx, step, "TS.PreExpression");
            switch (step.StepTypeName)
            {
                case "MessagePopup":
                    // The message goes to the output pane instead of a dialog, so that runs never wait for a user.
                    object text = Eval(ctx, step, "MessageExpr");
                    object title = Eval(ctx, step, "TitleExpr");
                    OutputMessage msg = execution.Engine.NewOutputMessage(PropertyObject.ToStr(text), title == null ? "Message Popup" : PropertyObject.ToStr(title), OutputMessageSeverityTypes.OutputMsgSev_Information);
                    // The message tells where it came from: the step in its file, and the execution that ran it.
                    Step editStep = ctx.StepIndex >= 0 && ctx.StepIndex < NumSteps(ctx.Sequence, ctx.StepGroup) ? GetStep(ctx.Sequence, ctx.StepIndex, ctx.StepGroup) : step;
                    msg.FileLocations = new Locations().AddFileLocationByObject(editStep, PropertyObjectElements.PropertyObjectElement_None, 0, 0);
                    msg.ExecutionLocations = new Locations();
                    msg.ExecutionLocations.AddExecutionLocation(ctx, "", PropertyObjectElements.PropertyObjectElement_None, 0, 0);
                    msg.Post();
                    break;
                case "Wait":
                    double seconds = PropertyObject.ToNumber(Eval(ctx, step, "TimeExpr"));
                    DateTime until = DateTime.Now.AddSeconds(Math.Max(0, seconds));
                    while (DateTime.Now < until && !execution.IsTerminating) System.Threading.Thread.Sleep(10);
                    break;
            }
            Eval(ctx, step, "TS.PostExpression");
            string status = "Done";
            if (step.Exists("Result.PassFail", 0))
            {
                status = step.GetValBoolean("Result.PassFail", 0) ? "Passed" : "Failed";
            }
            else if (step.Exists("Result.Numeric", 0) && step.Exists("Limits.Low", 0) && step.Exists("Limits.High", 0))
            {
                double v = step.GetValNumber("Result.Numeric", 0);
                status = v >= step.GetValNumber("Limits.Low", 0) && v <= step.GetValNumber("Limits.High", 0) ? "Passed" : "Failed";
            }
            else if (step.Exists("Result.String", 0) && step.Exists("Limits.String", 0))
            {
                status = string.Equals(step.GetValString("Result.String", 0), step.GetValString("Limits.String", 0), StringComparison.Ordinal) ? "Passed" : "Failed";
            }
            object statusValue = Eval(ctx, step, "TS.StatusExpression");
            if (statusValue != null)
            {
                status = PropertyObject.ToStr(statusValue);
            }
            if (step.Exists("Result.Status", 0))
            {
                step.SetValString("Result.Status", 0, status);
            }
            return status;
        }

        private static object Eval(SequenceContext ctx, Step step, string lookup)
        {
            if (!step.Exists(lookup, 0)) return null;
            string expr = step.GetValString(lookup, 0);
            if (string.IsNullOrWhiteSpace(expr)) return null;
            return ExpressionEvaluator.Evaluate(expr, ctx);
        }
    }
}
