/*
 * Recognizes two fixed token shapes of TestStand loop expressions and pulls out the loop limit
 * they encode. The while expression must read RunState.LoopIndex < N && RunState.LoopNumPassed or
 * LoopNumFailed < M. The status expression must read RunState.LoopNumPassed >= M ? "Passed" :
 * "Failed", or the LoopNumFailed form with the two strings swapped. AreValidLoopExpressions
 * accepts a pair only when both shapes match and agree on limit type and count. The
 * single-argument overloads discard those outputs.
 */
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public sealed class PassFailLoopExpressionsValidator
	{
		/// <summary>
		/// Private constructor on a sealed class with only static members, so no instance can be
		/// created.
		/// </summary>
		private PassFailLoopExpressionsValidator()
		{
		}

		public static bool AreValidLoopExpressions(ExpressionWrapper loopWhileExpr, ExpressionWrapper loopStatusExpr)
		{
			bool limitTypeIsPassed; //dummy variable.
			double numLoops;        //dummy variable.
			return AreValidLoopExpressions(loopWhileExpr, loopStatusExpr, out limitTypeIsPassed, out numLoops);
		}

		public static bool AreValidLoopExpressions(ExpressionWrapper loopWhileExpr, ExpressionWrapper loopStatusExpr, out bool limitTypeIsPassed, out double numLoops)
		{
			bool whileLimitTypeIsPassed, statusLimitTypeIsPassed;
			double whileNumLoops, statusNumLoops;
			// The && chain short-circuits, so the status expression is not examined unless the
			// while expression matched. The limit type and count must match exactly between the
			// two expressions.
			bool retVal = IsValidWhileExpr(loopWhileExpr, out whileLimitTypeIsPassed, out whileNumLoops) 
				&& IsValidStatusExpr(loopStatusExpr, out statusLimitTypeIsPassed, out statusNumLoops)
				&& (whileLimitTypeIsPassed == statusLimitTypeIsPassed) 
				&& (whileNumLoops == statusNumLoops);
			
			// Outputs always come from the while expression, even when the result is false, so
			// callers should read them only after a true return.
			limitTypeIsPassed = whileLimitTypeIsPassed;
			numLoops = whileNumLoops;
			return  retVal; 
		}

		public static bool IsValidStatusExpr(ExpressionWrapper loopStatusExpr)
		{
			bool illegalTrue; //dummy value
			double illegalNumLoops; //dummy value
			return IsValidStatusExpr(loopStatusExpr, out illegalTrue, out illegalNumLoops);
		}
		
		public static bool IsValidStatusExpr(ExpressionWrapper loopStatusExpr, out bool limitTypeIsPassed, out double numLoops)
		{
			bool retVal;
			
			// RunState.LoopNumPassed >= 0 ? "Passed" : "Failed"
			limitTypeIsPassed = false;
			numLoops = 0;
			
			// Token layout is 0 RunState, 1 period, 2 counter name, 3 >=, 4 number, 5 ?, 6 string,
			// 7 colon, 8 string; slot 2 and the strings are checked below.
			retVal = loopStatusExpr.NumTokens == 9                                     // 9 tokens
				&& loopStatusExpr.IsTokenIdentifier(0, "RunState")                 // RunState      
				&& loopStatusExpr.IsTokenCode(1, TokenCode.Period)             // .            
				&& loopStatusExpr.IsTokenCode(3, TokenCode.GreaterThanEqual)           // >=             
				&& loopStatusExpr.IsTokenNumber(4)                                  // 0
				&& loopStatusExpr.IsTokenCode(5, TokenCode.Question)       // ?            
				&& loopStatusExpr.IsTokenCode(7,  TokenCode.Colon)           // :
				;
			if (retVal)
			{
				bool limitTypeIsFailed = loopStatusExpr.IsTokenIdentifier(2, "LoopNumFailed") 
					&& loopStatusExpr.IsTokenString(6, "Failed")                     // "Failed"      
					&& loopStatusExpr.IsTokenString(8, "Passed");                    // "Passed"
				
				limitTypeIsPassed = loopStatusExpr.IsTokenIdentifier(2, "LoopNumPassed")
					&& loopStatusExpr.IsTokenString(6, "Passed")      // "Passed"      
					&& loopStatusExpr.IsTokenString(8, "Failed");     // "Failed"      
				
				// A counter name paired with the wrong string order fails both tests. For example,
				// LoopNumPassed with "Failed" first is rejected.
				retVal = limitTypeIsFailed || limitTypeIsPassed;
			}
			
			if (retVal)
			{
				// For RunState.LoopNumPassed >= 3 ? "Passed" : "Failed" this yields numLoops 3 and
				// limitTypeIsPassed true.
				numLoops = loopStatusExpr.GetNumberConstant(4);
			}
			
			return retVal;
		}

		public static bool IsValidWhileExpr(ExpressionWrapper loopWhileExpr)
		{
			bool illegalTrue; //dummy value
			double illegalNumLoops; //dummy value
			return IsValidWhileExpr(loopWhileExpr, out illegalTrue, out illegalNumLoops);
		}

		public static bool IsValidWhileExpr(ExpressionWrapper loopWhileExpr, out bool limitTypeIsPassed, out double numLoops)
		{
			bool retVal;
			
			// RunState.LoopIndex < 0 && RunState.LoopNumPassed < 0
			limitTypeIsPassed = false;
			numLoops = 0;
			// Token layout is 0 RunState, 1 period, 2 LoopIndex, 3 <, 4 number, 5 &&, 6 RunState,
			// 7 period, 8 counter name, 9 <, 10 number.
			retVal = loopWhileExpr.NumTokens == 11                                 // 11 tokens
				&& loopWhileExpr.IsTokenIdentifier(0, "RunState")              // RunState      
				&& loopWhileExpr.IsTokenCode(1, TokenCode.Period)         // .            
				&& loopWhileExpr.IsTokenIdentifier(2, "LoopIndex")             // LoopIndex     
				&& loopWhileExpr.IsTokenCode(3, TokenCode.LessThan)            // <             
				&& loopWhileExpr.IsTokenNumber(4)                               // 0
				&& loopWhileExpr.IsTokenCode(5, TokenCode.AndAnd)           // And
				&& loopWhileExpr.IsTokenIdentifier(6, "RunState")              // RunState      
				&& loopWhileExpr.IsTokenCode(7, TokenCode.Period)         // .            
				&& loopWhileExpr.IsTokenCode(9, TokenCode.LessThan)        // <            
				&& loopWhileExpr.IsTokenNumber(10);                              // 0
			
			if (retVal)
			{
				bool limitTypeIsFailed = loopWhileExpr.IsTokenIdentifier(8, "LoopNumFailed");                // LoopNumFailed 
				limitTypeIsPassed = loopWhileExpr.IsTokenIdentifier(8, "LoopNumPassed");                // LoopNumPassed 
				retVal = limitTypeIsPassed || limitTypeIsFailed;
			}
			
			if (retVal)
			{
				// The count comes from token 10, the counter bound, not from the LoopIndex bound
				// at token 4. RunState.LoopIndex < 10 && RunState.LoopNumPassed < 3 gives numLoops
				// 3.
				numLoops = loopWhileExpr.GetNumberConstant(10);
			} 
			return retVal;
		}
	}
}
