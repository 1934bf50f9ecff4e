/*
 * Exercises RPNParser in two steps: GetPostFixNotation turns infix text into a postfix ArrayList,
 * and EvaluateRPN evaluates that list, optionally against a Hashtable of variable values. The
 * tests pin down the postfix text, operator order, comparison and logical results, and which
 * malformed inputs raise RPN_Exception.
 */
using System;
using System.Collections;
using ExpressionParser;
using Xunit;

namespace ncircle.Tests
{
	public class ExpressionParserTests
	{
		/// <summary>
		/// Passes values != null as the third argument, so a null table parses constants only, and
		/// a variable name then raises RPN_Exception, as the second assert of the last test
		/// expects.
		/// </summary>
		private static object Eval(string expression, Hashtable values)
		{
			RPNParser parser = new RPNParser();
			ArrayList postfix = parser.GetPostFixNotation(expression, typeof(long), values != null);
			return parser.EvaluateRPN(postfix, typeof(long), values);
		}

		[Fact]
		public void ParsesAndEvaluatesAFormulaWithVariables()
		{
			RPNParser parser = new RPNParser();
			// The postfix list is built once and evaluated twice, so variables are read at
			// evaluation: with a=1, b=2, c=4 it gives (1+2)*4 = 12, and after c becomes 10 it
			// gives 30.
			ArrayList postfix = parser.GetPostFixNotation("(a+b)*c", typeof(int), true);
			Assert.Equal("a b + c *", parser.Convert2String(postfix));

			Hashtable values = new Hashtable();
			values.Add("a", 1L);
			values.Add("b", 2L);
			values.Add("c", 4L);
			Assert.Equal(12L, (long)parser.EvaluateRPN(postfix, typeof(int), values));
			values["c"] = 10L;
			Assert.Equal(30L, (long)parser.EvaluateRPN(postfix, typeof(int), values));
		}

		[Fact]
		public void PrecedenceGoesLeftToRightAndBracketsComeFirst()
		{
			Assert.Equal(14L, Eval("2+3*4", null));
			Assert.Equal(20L, Eval("(2+3)*4", null));
			Assert.Equal(2L, Eval("17%5", null));
			// Equal precedence groups from the left: 10-4-3 is (10-4)-3 = 3, not 9, and 24/2/2 is
			// (24/2)/2 = 6, not 24.
			Assert.Equal(3L, Eval("10-4-3", null));
			Assert.Equal(6L, Eval("24/2/2", null));
			// Spaces around tokens leave no trace in the postfix text.
			Assert.Equal("2 3 + 4 *", new RPNParser().Convert2String(new RPNParser().GetPostFixNotation(" ( 2 + 3 ) * 4 ", typeof(int), false)));
		}

		[Fact]
		public void ComparisonsFeedTheLogicalOperators()
		{
			Hashtable values = new Hashtable();
			values.Add("a", 1L);
			values.Add("b", 2L);
			values.Add("c", 3L);
			Assert.Equal(true, Eval("a<b && b<c", values));
			Assert.Equal(false, Eval("a>=b || c!=3", values));
			// a+1==b is 2==2, which is true, so the whole || is true.
			Assert.Equal(true, Eval("a+1==b || a>c && b<c", values));
			Assert.Equal(true, Eval("c<=3", values));
		}

		[Fact]
		public void MalformedExpressionsAndUnhandledTypesAreRpnExceptions()
		{
			Assert.Throws<RPN_Exception>(() => Eval("1+", null));
			Assert.Throws<RPN_Exception>(() => Eval("(1+2", null));
			Assert.Throws<RPN_Exception>(() => Eval("1+2)", null));
			// A variable missing from the table, a variable when the parse was told there are
			// none, a string result type and a comparison result used as a number all raise
			// RPN_Exception.
			Assert.Throws<RPN_Exception>(() => Eval("x+1", new Hashtable()));
			Assert.Throws<RPN_Exception>(() => new RPNParser().GetPostFixNotation("x+1", typeof(long), false));
			Assert.Throws<RPN_Exception>(() => new RPNParser().GetPostFixNotation("1+2", typeof(string), false));
			Assert.Throws<RPN_Exception>(() => Eval("(1<2)+1", null));
		}
	}
}
