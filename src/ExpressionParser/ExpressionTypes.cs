/*
 * Declares the expression-type flags, token kinds and the interfaces that operators use to reach
 * operand values. Each Operator.Eval checks that its left side implements the matching operations
 * interface, calls one method on it, and gets a new IOperand back.
 */
using System;

namespace ExpressionParser
{
	/// <summary>
	/// Flags, so types combine with |; GetOperatorsRegEx tests each bit to choose its operator
	/// lists.
	/// </summary>
	[Flags]
	public enum ExpressionType
	{
		ET_ARITHMETIC = 0x0001,
		ET_COMPARISON = 0x0002,
		ET_LOGICAL    = 0x0004
	}

	public enum TokenType
	{
		TT_OPERATOR,
		TT_OPERAND
	}

	/// <summary>
	/// What the operators take and give back; Operand holds the name and the value.
	/// </summary>
	public interface IOperand
	{
	}

	// Operation interfaces
	public interface IArithmeticOperations
	{
		IOperand Plus(IOperand	rhs);
		IOperand Minus(IOperand rhs);
		IOperand Multiply( IOperand rhs );
		IOperand Divide( IOperand rhs );
		IOperand Modulo( IOperand rhs );
	}

	public interface ILogicalOperations
	{
		IOperand OR( IOperand rhs );
		IOperand AND( IOperand rhs );
	}

	public interface IComparisonOperations
	{
		IOperand EqualTo( IOperand rhs );
		IOperand NotEqualTo( IOperand rhs );
		IOperand LessThan( IOperand rhs );
		IOperand LessThanOrEqualTo( IOperand rhs );
		IOperand GreaterThan( IOperand rhs );
		IOperand GreaterThanOrEqualTo( IOperand rhs );
	}

	public interface IOperator
	{
		IOperand Eval( IOperand lhs, IOperand rhs );
	}
}
