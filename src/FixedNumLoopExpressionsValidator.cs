using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    /// <summary>
    /// The FixedNumLoopExpressionsValidator determines whether a given Status Expression on the StepProperties LOOPING
    /// tab may be shown/hidden based on the values currently contained in the Expression's tokens. This helps to prevent
    /// the inadvertent modification of the expressions by the user. Most importantly, the validator considers the status
    /// expression to be valid as long as it is still one of the permissible types of status expression given the current
    /// values of the tokens in the current expression.
    /// </summary>
    public sealed class FixedNumLoopExpressionsValidator
    {
        //	Private constructor to prevent instantiation for pure static class.
        private FixedNumLoopExpressionsValidator()
        {
        }

        /// <summary>
        /// This method returns true if the loopWhileExpr is valid for the setting of LoopNumLoops and the
        /// loopStatusExpr is valid for the setting of the loop result comparison and percentage,
        /// otherwise it returns false.
        /// </summary>
        public static bool AreValidLoopExpressions(ExpressionWrapper loopWhileExpr, ExpressionWrapper loopStatusExpr)
        {
            // Both expressions must match for the fixed-loop editor to apply; either one failing
            // rejects the pair.
            return IsValidWhileExpr(loopWhileExpr) && IsValidStatusExpr(loopStatusExpr);
        }
        /// <summary>
        /// This function evaluates the specified status expression on the LOOPING tab of the StepProperties dialog box
        /// to determine if it is of the proper type to be considered valid according to this code.
        /// </summary>
        public static bool IsValidStatusExpr(ExpressionWrapper loopStatusExpr)
        {
            // Token indexes here are the ones the property specifiers use: 7 is the operator and 8
            // is the fraction constant. Changing this layout means changing those specifiers too.
            // Token 6 also accepts "LoopIndex" as well as "LoopNumIterations", which is what
            // ComputeFixedLoopExpressions emits. The number at token 8 is not range-checked here;
            // percent limits are enforced only in the control.
            bool statusExprIsValid = loopStatusExpr.NumTokens == 13 &&                      //	If this is true then the length of the expression is 13 tokens in length.
                   loopStatusExpr.IsTokenIdentifier(0, "RunState") &&                       //	This expression is currently a TS-created fixed loop.
                   loopStatusExpr.IsTokenCode(1, TokenCode.TokenDot) &&
                   loopStatusExpr.IsTokenIdentifier(2,"LoopNumPassed") &&
                   loopStatusExpr.IsTokenCode(3, TokenCode.TokenDivide) &&
                   loopStatusExpr.IsTokenIdentifier(4, "RunState") &&
                   loopStatusExpr.IsTokenCode(5, TokenCode.TokenDot) &&
                   (loopStatusExpr.IsTokenIdentifier(6,"LoopIndex") ||
                   loopStatusExpr.IsTokenIdentifier(6,"LoopNumIterations")) &&
                   (loopStatusExpr.IsTokenCode(7, TokenCode.TokenLess) ||
                   loopStatusExpr.IsTokenCode(7, TokenCode.TokenLessEqual) ||
                   loopStatusExpr.IsTokenCode(7, TokenCode.TokenGreater) ||
                   loopStatusExpr.IsTokenCode(7, TokenCode.TokenGreaterEqual)) &&
                   loopStatusExpr.IsTokenNumber(8) &&
                   loopStatusExpr.IsTokenCode(9, TokenCode.TokenQuestion) &&
                   loopStatusExpr.IsTokenString(10, "Failed") &&
                   loopStatusExpr.IsTokenCode(11, TokenCode.TokenColon) &&
                   loopStatusExpr.IsTokenString(12, "Passed");
            // False means the expression is treated as custom, so the fixed-loop controls show
            // null and do not write.
            return statusExprIsValid;
        }


        /// <summary>
        /// This method evaluates if the passed statement is properly formatted to be a "RunState.LoopIndex &lt; N" statement
        /// which is produced by the FixedNumLoops control. It returns true in these cases.  Otherwise it
        /// returns false.
        /// </summary>
        public static bool IsValidWhileExpr(ExpressionWrapper loopWhileExpr)
        {
            // Only a strict "<" against a numeric literal at token 4 matches; "<=", reversed
            // operands or a variable bound all fail.
            bool whileExprIsValid = loopWhileExpr.NumTokens == 5 &&
                                        loopWhileExpr.IsTokenIdentifier(0, "RunState") &&
                                        loopWhileExpr.IsTokenCode(1, TokenCode.TokenDot) &&
                                        loopWhileExpr.IsTokenIdentifier(2, "LoopIndex") &&
                                        loopWhileExpr.IsTokenCode(3, TokenCode.TokenLess) &&
                                        loopWhileExpr.IsTokenNumber(4);
            // The specifiers read and write token 4 only after this returns true.
            return whileExprIsValid;
        }

    }
}
