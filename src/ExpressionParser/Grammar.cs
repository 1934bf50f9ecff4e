/*
 * Builds the operand and operator objects for an integer expression evaluator. OperatorHelper
 * gives a Regex split pattern for the chosen operator groups, recognizes operator tokens, ranks
 * them by precedence and creates the matching Operator. Each Operator.Eval checks that the left
 * operand supports its group and dispatches by symbol to it. That operand checks the right
 * operand's type and returns a fresh operand holding the result. Failures surface as
 * RPN_Exception.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ExpressionParser
{
	/// <summary>
	/// Name is also the display text through ToString, and Value stays null until something sets
	/// it.
	/// </summary>
	public abstract class Operand : IOperand
	{
		protected string m_szVarName = "";
		protected object m_VarValue = null;

		public Operand(string szVarName, object varValue)
		{
			m_szVarName = szVarName;
			m_VarValue = varValue;
		}

		public Operand(string szVarName)
		{
			m_szVarName = szVarName;
		}

		public string Name
		{
			get { return m_szVarName; }
			set { m_szVarName = value; }
		}

		public object Value
		{
			get { return m_VarValue; }
			set { m_VarValue = value; }
		}

		public override string ToString()
		{
			return m_szVarName;
		}

		public abstract void ExtractAndSetValue(string szValue, bool bFormula);
	}

	public class OperandHelper
	{
		/// <summary>
		/// Chooses by full type name: Int32 and Int64 both become LongOperand, holding the boxed
		/// value as given until LongValue widens it; any other type throws RPN_Exception.
		/// </summary>
		static public Operand CreateOperand(string szVarName, Type varType, object varValue)
		{
			Operand newOperand = null;

			switch (varType.ToString())
			{
				case "System.Int32":
				case "System.Int64":
				{
					newOperand = new LongOperand(szVarName, varValue);
					break;
				}
				default:
					throw new RPN_Exception("Unhandled type : " + varType.ToString());
			}

			return newOperand;
		}

		static public Operand CreateOperand(string szVarName, Type varType)
		{
			return CreateOperand(szVarName, varType, null);
		}
	}

	/// <summary>
	/// The subclasses' Eval switch on this exact text, so a symbol set through Value that is
	/// missing from their cases makes Eval throw.
	/// </summary>
	public abstract class Operator : IOperator
	{
		protected string m_szOperator = "";

		public Operator(char cOperator)
		{
			m_szOperator = new string(cOperator,1);
		}

		public Operator(string szOperator)
		{
			m_szOperator = szOperator;
		}

		public string Value
		{
			get { return m_szOperator; }
			set { m_szOperator = value; }
		}

		public override string ToString()
		{
			return m_szOperator;
		}

		public abstract IOperand Eval(IOperand lhs, IOperand rhs);
	}

	public class ArithmeticOperator : Operator
	{
		public ArithmeticOperator(char cOperator)
			: base(cOperator)
		{
		}

		public ArithmeticOperator(string szOperator)
			: base(szOperator)
		{
		}

		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			// Only the left side is checked here; the right side is checked by the operand method
			// it is passed to, such as LongOperand.RhsValue.
			if (!(lhs is IArithmeticOperations))
				throw new RPN_Exception("Argument invalid in ArithmeticOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "+": return ((IArithmeticOperations)lhs).Plus(rhs);
				case "-": return ((IArithmeticOperations)lhs).Minus(rhs);
				case "*": return ((IArithmeticOperations)lhs).Multiply(rhs);
				case "/": return ((IArithmeticOperations)lhs).Divide(rhs);
				case "%": return ((IArithmeticOperations)lhs).Modulo(rhs);
			}
			throw new RPN_Exception("Unsupported Arithmetic operation " + m_szOperator);
		}
	}

	public class ComparisonOperator : Operator
	{
		public ComparisonOperator(char cOperator)
			: base(cOperator)
		{
		}

		public ComparisonOperator(string szOperator)
			: base(szOperator)
		{
		}
		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			// Of the operands in this file only LongOperand implements IComparisonOperations, so a
			// comparison's left side must be a number.
			if (!(lhs is IComparisonOperations))
				throw new RPN_Exception("Argument invalid in ComparisonOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "==": return ((IComparisonOperations)lhs).EqualTo(rhs);
				case "!=": return ((IComparisonOperations)lhs).NotEqualTo(rhs);
				case "<": return ((IComparisonOperations)lhs).LessThan(rhs);
				case "<=": return ((IComparisonOperations)lhs).LessThanOrEqualTo(rhs);
				case ">": return ((IComparisonOperations)lhs).GreaterThan(rhs);
				case ">=": return ((IComparisonOperations)lhs).GreaterThanOrEqualTo(rhs);
			}
			throw new RPN_Exception("Unsupported Comparison operation " + m_szOperator);
		}
	}

	public class LogicalOperator : Operator
	{
		public LogicalOperator(char cOperator)
			: base(cOperator)
		{
		}

		public LogicalOperator(string szOperator)
			: base(szOperator)
		{
		}
		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			// Only BoolOperand implements ILogicalOperations here, so && and || need comparison
			// results on both sides; 1 && 2 fails on the left operand.
			if (!(lhs is ILogicalOperations))
				throw new RPN_Exception("Argument invalid in LogicalOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "&&": return ((ILogicalOperations)lhs).AND(rhs);
				case "||": return ((ILogicalOperations)lhs).OR(rhs);
			}
			throw new RPN_Exception("Unsupported Logical operation " + m_szOperator);
		}
	}

	/// <summary>
	/// An operand whose Value is a long. Arithmetic gives a new LongOperand, and a comparison a
	/// BoolOperand that the logical operators can take.
	/// </summary>
	public class LongOperand : Operand, IArithmeticOperations, IComparisonOperations
	{
		public LongOperand(string szVarName, object varValue)
			: base(szVarName, varValue)
		{
		}

		/// <summary>
		/// A number sets Value. With bFormula any other text is a variable, bound when the
		/// expression is evaluated; without it the text is an RPN_Exception.
		/// </summary>
		public override void ExtractAndSetValue(string szValue, bool bFormula)
		{
			long lValue;
			if (long.TryParse(szValue, out lValue))
				m_VarValue = lValue;
			else if (!bFormula)
				throw new RPN_Exception("Invalid number : " + szValue);
		}

		private long LongValue
		{
			// Convert.ToInt64 widens a boxed int or long and returns 0 for null, so an operand
			// whose Value was never set reads as 0.
			get { return Convert.ToInt64(m_VarValue); }
		}

		/// <summary>
		/// The right side must be a long too; anything else is an RPN_Exception.
		/// </summary>
		private static long RhsValue(IOperand rhs)
		{
			if (!(rhs is LongOperand))
				throw new RPN_Exception("Argument invalid in LongOperand - Invalid Expression : rhs");
			return ((LongOperand)rhs).LongValue;
		}

		private static IOperand Result(long lValue)
		{
			// The result is named by its own value text, so 3 + 4 yields an operand whose Name and
			// ToString are "7".
			return new LongOperand(lValue.ToString(), lValue);
		}

		private static IOperand Result(bool bValue)
		{
			return new BoolOperand(bValue.ToString(), bValue);
		}

		public IOperand Plus(IOperand rhs) { return Result(LongValue + RhsValue(rhs)); }
		public IOperand Minus(IOperand rhs) { return Result(LongValue - RhsValue(rhs)); }
		public IOperand Multiply(IOperand rhs) { return Result(LongValue * RhsValue(rhs)); }
		/// <summary>
		/// Long division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3. A zero right
		/// side throws DivideByZeroException, not RPN_Exception.
		/// </summary>
		public IOperand Divide(IOperand rhs) { return Result(LongValue / RhsValue(rhs)); }
		public IOperand Modulo(IOperand rhs) { return Result(LongValue % RhsValue(rhs)); }

		/// <summary>
		/// Comparisons return a BoolOperand, and further operators accept that only through
		/// &amp;&amp; or ||, e.g. (1 &lt; 2) &amp;&amp; (3 == 3).
		/// </summary>
		public IOperand EqualTo(IOperand rhs) { return Result(LongValue == RhsValue(rhs)); }
		public IOperand NotEqualTo(IOperand rhs) { return Result(LongValue != RhsValue(rhs)); }
		public IOperand LessThan(IOperand rhs) { return Result(LongValue < RhsValue(rhs)); }
		public IOperand LessThanOrEqualTo(IOperand rhs) { return Result(LongValue <= RhsValue(rhs)); }
		public IOperand GreaterThan(IOperand rhs) { return Result(LongValue > RhsValue(rhs)); }
		public IOperand GreaterThanOrEqualTo(IOperand rhs) { return Result(LongValue >= RhsValue(rhs)); }
	}

	/// <summary>
	/// An operand whose Value is a bool: what a comparison gives, and what the logical operators
	/// take.
	/// </summary>
	public class BoolOperand : Operand, ILogicalOperations
	{
		public BoolOperand(string szVarName, object varValue)
			: base(szVarName, varValue)
		{
		}

		/// <summary>
		/// Comparisons make a BoolOperand; none is read from the expression's text.
		/// </summary>
		public override void ExtractAndSetValue(string szValue, bool bFormula)
		{
			throw new RPN_Exception("Invalid operand : " + szValue);
		}

		private static bool RhsValue(IOperand rhs)
		{
			if (!(rhs is BoolOperand))
				throw new RPN_Exception("Argument invalid in BoolOperand - Invalid Expression : rhs");
			return (bool)((BoolOperand)rhs).Value;
		}

		public IOperand OR(IOperand rhs)
		{
			bool bValue = (bool)m_VarValue | RhsValue(rhs);
			return new BoolOperand(bValue.ToString(), bValue);
		}

		public IOperand AND(IOperand rhs)
		{
			bool bValue = (bool)m_VarValue & RhsValue(rhs);
			return new BoolOperand(bValue.ToString(), bValue);
		}
	}

	public class OperatorHelper
	{
		/// <summary>
		/// These lists drive IsOperator, CreateOperator and the split pattern; Precedence ranks any
		/// symbol it does not list at 3.
		/// </summary>
		static string[] m_szArithmeticOps = { "+", "-", "*", "/", "%" };
		// Two-character operators come before their one-character prefixes in the pattern.
		static string[] m_szComparisonOps = { "==", "!=", "<=", ">=", "<", ">" };
		static string[] m_szLogicalOps = { "&&", "||" };

		/// <summary>
		/// One capturing group holding the chosen types' operators and the brackets, so that
		/// Regex.Split keeps them as tokens.
		/// </summary>
		static public string GetOperatorsRegEx(ExpressionType exType)
		{
			ArrayList alOps = new ArrayList();
			if ((exType & ExpressionType.ET_COMPARISON) != 0)
				alOps.AddRange(m_szComparisonOps);
			if ((exType & ExpressionType.ET_LOGICAL) != 0)
				alOps.AddRange(m_szLogicalOps);
			if ((exType & ExpressionType.ET_ARITHMETIC) != 0)
				alOps.AddRange(m_szArithmeticOps);
			// Brackets are always in the pattern, so with no flags set it is just (\(|\)).
			alOps.Add("(");
			alOps.Add(")");

			string[] szarrEscaped = new string[alOps.Count];
			for (int i = 0; i < alOps.Count; i++)
				szarrEscaped[i] = Regex.Escape((string)alOps[i]);
			// Because the alternation is one capturing group, Regex.Split keeps each matched
			// operator between the operand pieces. It also yields an empty string between adjacent
			// delimiters, such as ")" followed by "*".
			return "(" + string.Join("|", szarrEscaped) + ")";
		}

		static public bool IsOperator(string szToken)
		{
			return Array.IndexOf(m_szArithmeticOps, szToken) >= 0
				|| Array.IndexOf(m_szComparisonOps, szToken) >= 0
				|| Array.IndexOf(m_szLogicalOps, szToken) >= 0;
		}

		static public Operator CreateOperator(string szToken)
		{
			if (Array.IndexOf(m_szArithmeticOps, szToken) >= 0)
				return new ArithmeticOperator(szToken);
			if (Array.IndexOf(m_szComparisonOps, szToken) >= 0)
				return new ComparisonOperator(szToken);
			if (Array.IndexOf(m_szLogicalOps, szToken) >= 0)
				return new LogicalOperator(szToken);
			throw new RPN_Exception("Unknown operator : " + szToken);
		}

		/// <summary>
		/// Higher binds tighter: * / % over + - over comparisons over && over ||.
		/// </summary>
		static public int Precedence(string szOperator)
		{
			switch (szOperator)
			{
				case "*":
				case "/":
				case "%": return 5;
				case "+":
				case "-": return 4;
				case "&&": return 2;
				case "||": return 1;
			}
			// Every comparison symbol lands here, as does any other text, brackets included; in a
			// + b < c * d, * ranks 5, + 4 and < 3.
			return 3;
		}
	}
}
