/*
 * Defines the tree nodes of a small script interpreter. Each node runs Interpret by first
 * interpreting its child nodes and then working on the values they leave on the shared stack
 * xyOQ.x4PQ. A child pushes its result and the parent pops it, so with two operands the right-hand
 * value is on top and comes off before the left. Comparison, math and date nodes check the runtime
 * type of each popped value and push a boxed int, double or bool. A wrong type raises zsjZ with
 * xANQ, x1dQ and a message prefixed by xyOQ.xpQ. Several node classes have an empty Interpret that
 * pushes nothing.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;
namespace code_model
{
	using System;

	/// <summary>
	/// Computes left &gt;= right for two numeric children and pushes the bool result. Any pairing
	/// other than int or double on both sides ends in a zsjZ throw.
	/// </summary>
	internal class GreaterOrEqualNode : zjhZ
	{
        /// <summary>
        /// Each node class here has these same two constructors, one taking only the node id and
        /// one also taking the ScriptParser. Both only pass their arguments to the base node.
        /// </summary>
        public GreaterOrEqualNode(int _id)
            : base(_id)
        {
        }

        public GreaterOrEqualNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            // Children must run in this order. The left value is pushed first, so it sits below
            // the right one on the stack.
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // The right operand was pushed last, so it comes off first. Swapping these two pops
            // would reverse the comparison.
            Object value2 = xyOQ.x4PQ.Pop(); // Object
            Object value1 = xyOQ.x4PQ.Pop(); // Object

            // An int compared with a double is promoted, so 3 >= 2.5 becomes 3.0 >= 2.5 and pushes
            // true.
            if (value1 is int)
            {
                if (value2 is int)
                {
                    // The result goes back on the stack as a boxed bool, which is the type IfNode
                    // checks for in its condition.
                    xyOQ.x4PQ.Push(((int)value1 >= (int)value2)); return;
                }
                else if (value2 is double)
                {
                    xyOQ.x4PQ.Push(((int)value1 >= (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    // Each mismatch branch throws with code 2. The bool and string branches differ
                    // only in their message text.
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and boolean :  ", value2, " >= ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and string :  ", value2, " >= ", value1);
                }
            }
            else if (value1 is double)
            {
                if (value2 is int)
                {
                    xyOQ.x4PQ.Push(((double)value1 >= (int)value2)); return;
                }
                else if (value2 is double)
                {
                    xyOQ.x4PQ.Push(((double)value1 >= (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and booean :  ", value2, " >= ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and string :  ", value2, " >= ", value1);
                }
            }
            else if (value1 is bool)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : boolean is not size comparable :  ", value2, " >= ", value1);
            }
            else if (value1 is String)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : string is not size comparable :  ", value2, " >= ", value1);
            }

            // Reached when the left operand is of a type no branch names, such as null or a
            // DateTime. Also reached when the left is numeric but the right is not int, double,
            // bool or string.
            throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " :  illigal size comparison :  ", value2, " >= ", value1);
        }
    }

    /// <summary>
    /// Holds a single Name string. Interpret does nothing, so evaluating this node leaves the stack
    /// unchanged. Nothing in this file assigns Name.
    /// </summary>
    internal class NameNodeA : zjhZ
    {
        public String Name;

        public NameNodeA(int _id)
            : base(_id)
        {
        }

        public NameNodeA(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Holds a Name and MemberName pair. Like the other name-only nodes, its Interpret is empty and
    /// pushes no value.
    /// </summary>
    internal class NamePairNode : zjhZ
    {
        internal String Name, MemberName;

        public NamePairNode(int _id)
            : base(_id)
        {
        }

        public NamePairNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Carries no data of its own, and its empty Interpret has no effect on the stack.
    /// </summary>
    internal class ReservedNodeA : zjhZ
    {
        public ReservedNodeA(int _id)
            : base(_id)
        {
        }

        public ReservedNodeA(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Same shape as NameNodeA: one public Name field and an Interpret that does nothing.
    /// </summary>
    internal class NameNodeB : zjhZ
    {
        public String Name;

        public NameNodeB(int _id)
            : base(_id)
        {
        }

        public NameNodeB(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Reads one component of the DateTime produced by its only child and pushes it as an int.
    /// Field chooses which component.
    /// </summary>
    internal class DatePartNode : zjhZ
    {
        /// <summary>
        /// Interpret succeeds only when Field equals one of these selector constants. The numbers
        /// are only matched against Field and are not used in any arithmetic.
        /// </summary>
        private const int YearField = 1;
        private const int MonthField = 2;
        private const int DayOfMonthField = 5;
        private const int DayOfWeekField = 7;
        private const int HourField = 11;
        private const int MinuteField = 12;
        private const int SecondField = 13;

        /// <summary>
        /// Starts at -1, which matches no selector. A node whose Field is never set throws the
        /// unknown-attribute error when interpreted.
        /// </summary>
        public int Field = -1;

        public DatePartNode(int _id)
            : base(_id)
        {
        }

        public DatePartNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            // Only child 0 is evaluated, and its value must be a DateTime.
            JJTGetChild(0).Interpret();

            Object arg;
            // Every successful case overwrites this before the push. It stays 0 only on paths that
            // throw.
            int retInt = 0;

            arg = xyOQ.x4PQ.Pop();

            // Any non-DateTime value, including null, takes the else branch and throws.
            if (arg is DateTime)
            {
                DateTime date = (DateTime)arg;
                switch (Field)
                {
                    case DayOfWeekField:
                        // The DayOfWeek enum casts to 0 for Sunday through 6 for Saturday, so a
                        // Wednesday yields 3.
                        retInt = (int)date.DayOfWeek;
                        break;

                    case DayOfMonthField:
                        // Day of month is 1-based, so the 5th of any month yields 5.
                        retInt = date.Day;
                        break;

                    case MonthField:
                        // Month runs from 1 for January to 12 for December.
                        retInt = date.Month;
                        break;

                    case YearField:
                        retInt = date.Year;
                        break;

                    case HourField:
                        // Hour is on a 24-hour clock, 0 to 23, so 3 PM yields 15.
                        retInt = date.Hour;
                        break;

                    case MinuteField:
                        retInt = date.Minute;
                        break;

                    case SecondField:
                        retInt = date.Second;
                        break;

                    default:
                        // Uses code 4, while the type errors in this file use code 2.
                        throw new zsjZ(xANQ, x1dQ, 4, "Unknown date attribute.");
                }
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " :  getDate :  1th argument must be 'Date' type :  '" + arg + "'");
            }

            // Reached only after a valid field was read, so the pushed value is always a boxed
            // int.
            xyOQ.x4PQ.Push(retInt);
        }
    }

    /// <summary>
    /// Looks up a global value by a string tag computed by its child, then pushes whatever the
    /// lookup returns.
    /// </summary>
    internal class GetGlobalNode : zjhZ
    {
        public GetGlobalNode(int _id)
            : base(_id)
        {
        }

        public GetGlobalNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            // Only the first child is used, as the tag expression.
            JJTGetChild(0).Interpret();
            Object tag = xyOQ.x4PQ.Pop();

            if (tag is String)
            {
                // The key is xyOQ.xYPQ followed by the tag. A tag "speed" is looked up as xYPQ +
                // "speed" in ScriptParser.xAPQ.
                xyOQ.x4PQ.Push(ScriptParser.xAPQ[xyOQ.xYPQ + (String)tag]);

                if (tag == null)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "getglobal :  unregistered global tag :  ", tag, null, null);
                }
            }
            else
            {
                // A non-string tag fails here. This includes null, which the is String test
                // rejects.
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : getglobal :  argument must be string :  ", tag, null, null);
            }
        }
    }

    /// <summary>
    /// No fields and an empty Interpret, so evaluating it pushes nothing.
    /// </summary>
    internal class ReservedNodeB : zjhZ
    {
        public ReservedNodeB(int _id)
            : base(_id)
        {
        }

        public ReservedNodeB(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Holds one internal Name string. Interpret is empty.
    /// </summary>
    internal class NameNodeC : zjhZ
    {
        internal String Name;

        public NameNodeC(int _id)
            : base(_id)
        {
        }

        public NameNodeC(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// No data and an empty Interpret. It contributes nothing to the stack.
    /// </summary>
    internal class ReservedNodeC : zjhZ
    {
        public ReservedNodeC(int _id)
            : base(_id)
        {
        }

        public ReservedNodeC(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Holds three names, ObjectName, KeyName and ValueName. Its Interpret pushes nothing.
    /// </summary>
    internal class TripleNameNodeA : zjhZ
    {
        internal String ObjectName, KeyName, ValueName;

        public TripleNameNodeA(int _id)
            : base(_id)
        {
        }

        public TripleNameNodeA(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Same three name fields as TripleNameNodeA, with an equally empty Interpret.
    /// </summary>
    internal class TripleNameNodeB : zjhZ
    {
        internal String ObjectName, KeyName, ValueName;

        public TripleNameNodeB(int _id)
            : base(_id)
        {
        }

        public TripleNameNodeB(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Like the other triple-name nodes, but with IndexName in the middle slot. Interpret is empty.
    /// </summary>
    internal class TripleNameNodeC : zjhZ
    {
        internal String ObjectName, IndexName, ValueName;

        public TripleNameNodeC(int _id)
            : base(_id)
        {
        }

        public TripleNameNodeC(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Stores ParamName as its third name instead of ValueName. Interpret is empty.
    /// </summary>
    internal class TripleNameNodeD : zjhZ
    {
        internal String ObjectName, KeyName, ParamName;

        public TripleNameNodeD(int _id)
            : base(_id)
        {
        }

        public TripleNameNodeD(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// No fields and an empty Interpret.
    /// </summary>
    internal class ReservedNodeD : zjhZ
    {
        public ReservedNodeD(int _id)
            : base(_id)
        {
        }

        public ReservedNodeD(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Another holder of ObjectName, KeyName and ValueName, with an empty Interpret.
    /// </summary>
    internal class TripleNameNodeE : zjhZ
    {
        internal String ObjectName, KeyName, ValueName;

        public TripleNameNodeE(int _id)
            : base(_id)
        {
        }

        public TripleNameNodeE(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Same type rules and operand order as GreaterOrEqualNode, but pushes whether left is strictly
    /// greater. Equal values such as 2 &gt; 2.0 push false.
    /// </summary>
    internal class GreaterThanNode : zjhZ
    {
        public GreaterThanNode(int _id)
            : base(_id)
        {
        }

        public GreaterThanNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // The right operand is on top of the stack and must be popped first.
            Object value2 = xyOQ.x4PQ.Pop(); // Object
            Object value1 = xyOQ.x4PQ.Pop(); // Object

            if (value1 is int)
            {
                if (value2 is int)
                {
                    xyOQ.x4PQ.Push(((int)value1 > (int)value2)); return;
                }
                else if (value2 is double)
                {
                    // The int is promoted to double, so 3 > 2.5 pushes true.
                    xyOQ.x4PQ.Push(((int)value1 > (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and boolean :  ", value2, " > ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and string :  ", value2, " > ", value1);
                }
            }
            else if (value1 is double)
            {
                if (value2 is int)
                {
                    xyOQ.x4PQ.Push(((double)value1 > (int)value2)); return;
                }
                else if (value2 is double)
                {
                    xyOQ.x4PQ.Push(((double)value1 > (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and booean :  ", value2, " > ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and string :  ", value2, " > ", value1);
                }
            }
            else if (value1 is bool)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : boolean is not size comparable :  ", value2, " > ", value1);
            }
            else if (value1 is String)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : string is not size comparable :  ", value2, " > ", value1);
            }

            // Fallback when no branch matched a type, for example a null or DateTime operand.
            throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " :  illigal size comparison :  ", value2, " > ", value1);
        }
    }

    /// <summary>
    /// Runs a condition child and then one branch. Child 1 runs when the condition is true, and
    /// child 2, if present, when it is false.
    /// </summary>
    internal class IfNode : zjhZ
    {
        public IfNode(int _id)
            : base(_id)
        {
        }


        public IfNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            // The condition must leave a value on the stack for the pop below to read.
            JJTGetChild(0).Interpret();
            Object s1 = null;

            // If Pop throws, the stack trace is printed and s1 stays null. The null then fails the
            // bool check and raises the must-be-boolean error.
            try
            {
                s1 = xyOQ.x4PQ.Pop();
            }
            catch (Exception e) { Console.WriteLine(e.StackTrace); }

            // Only a boxed bool is accepted. An int 1 or a string "true" throws.
            if (s1 is bool)
            {
                if ((bool)s1)
                {
                    // The true branch runs without checking the child count, so a node with four
                    // children still executes child 1 when the condition holds.
                    JJTGetChild(1).Interpret();
                }

                else
                {
                    // With three children the third is the else branch. With two, a false
                    // condition does nothing.
                    if (JJTGetNumChildren() == 3)
                    {
                        JJTGetChild(2).Interpret();
                    }
                    else if (JJTGetNumChildren() != 2)
                    {
                        // Reached only on a false condition with a child count other than 2 or 3.
                        throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : if statement ... too many children [" + JJTGetNumChildren() + "]");
                    }
                }
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : if(expr) -> 'expr' must be boolean type");
            }
        }
    }

    /// <summary>
    /// Literal node. Interpret pushes Value boxed as an int, which is what the is int checks
    /// elsewhere match.
    /// </summary>
    internal class IntegerNode : zjhZ
    {
        /// <summary>
        /// Defaults to 0 when never set, and nothing in this file assigns it.
        /// </summary>
        internal int Value;

        public IntegerNode(int _id)
            : base(_id)
        {
        }

        public IntegerNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            xyOQ.x4PQ.Push(Value);
        }
    }

    /// <summary>
    /// No fields and an empty Interpret.
    /// </summary>
    internal class ReservedNodeE : zjhZ
    {
        public ReservedNodeE(int _id)
            : base(_id)
        {
        }

        public ReservedNodeE(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
        }
    }

    /// <summary>
    /// Pushes whether left &lt;= right, under the same int and double rules as the other comparison
    /// nodes.
    /// </summary>
    internal class LessOrEqualNode : zjhZ
    {
        public LessOrEqualNode(int _id)
            : base(_id)
        {
        }

        public LessOrEqualNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // Child 1 pushed right after child 0 pushed left, so right is popped first.
            Object right = xyOQ.x4PQ.Pop();
            Object left = xyOQ.x4PQ.Pop();

            if (left is int)
            {
                if (right is int)
                {
                    // Each success path returns right after pushing, so the final throw runs only
                    // when no pair matched.
                    xyOQ.x4PQ.Push(((int)left <= (int)right));
                    return;
                }
                if (right is double)
                {
                    // The int is promoted, so 1 <= 1.0 compares 1.0 with 1.0 and pushes true.
                    xyOQ.x4PQ.Push(((int)left <= (double)right));
                    return;
                }
                if (right is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and boolean :  ", right, " <= ", left);
                }
                if (right is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and string :  ", right, " <= ", left);
                }
            }
            else if (left is double)
            {
                if (right is int)
                {
                    xyOQ.x4PQ.Push(((double)left <= (int)right));
                    return;
                }
                if (right is double)
                {
                    xyOQ.x4PQ.Push(((double)left <= (double)right));
                    return;
                }
                if (right is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and booean :  ", right, " <= ", left);
                }
                if (right is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and string :  ", right, " <= ", left);
                }
            }
            else if (left is bool)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : boolean is not size comparable :  ", right, " <= ", left);
            }
            else if (left is String)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : string is not size comparable :  ", right, " <= ", left);
            }

            // Fallback for left operands of other types, or a numeric left paired with an unlisted
            // right type.
            throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " :  illigal size comparison :  ", right, " <= ", left);
        }
    }

    /// <summary>
    /// Strict less-than with the same operand order and type rules. 2 &lt; 2.0 pushes false.
    /// </summary>
    internal class LessThanNode : zjhZ
    {
        public LessThanNode(int _id)
            : base(_id)
        {
        }


        public LessThanNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // The second child's value is on top, so value2 is the right operand.
            Object value2 = xyOQ.x4PQ.Pop(); // Object
            Object value1 = xyOQ.x4PQ.Pop(); // Object


            if (value1 is int)
            {
                if (value2 is int)
                {
                    xyOQ.x4PQ.Push(((int)value1 < (int)value2)); return;
                }
                else if (value2 is double)
                {
                    // The int is promoted, so 2 < 2.5 pushes true.
                    xyOQ.x4PQ.Push(((int)value1 < (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and boolean :  ", value2, " < ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between int and string :  ", value2, " < ", value1);
                }

            }
            else if (value1 is double)
            {
                if (value2 is int)
                {
                    xyOQ.x4PQ.Push(((double)value1 < (int)value2)); return;
                }
                else if (value2 is double)
                {
                    xyOQ.x4PQ.Push(((double)value1 < (double)value2)); return;
                }
                else if (value2 is bool)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and booean :  ", value2, " < ", value1);
                }
                else if (value2 is String)
                {
                    throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : size comarison between double and string :  ", value2, " < ", value1);
                }
            }
            else if (value1 is bool)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : boolean is not size comparable :  ", value2, " < ", value1);
            }
            else if (value1 is String)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : string is not size comparable :  ", value2, " < ", value1);
            }

            // Fallback when neither operand pairing matched a listed type.
            throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " :  illigal size comparison :  ", value2, " < ", value1);
        }
    }

    /// <summary>
    /// Pushes the absolute value of one numeric child and keeps its type. abs(-3) pushes int 3 and
    /// abs(-2.5) pushes double 2.5.
    /// </summary>
    internal class AbsNode : zjhZ
    {
        public AbsNode(int _id)
            : base(_id)
        {
        }

        public AbsNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push(Math.Abs((double)value1));
            }
            else if (value1 is int)
            {
                // Math.Abs throws OverflowException for int.MinValue, because its absolute value
                // does not fit in an int.
                xyOQ.x4PQ.Push(Math.Abs((int)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : abs :  arguments type must be double or int", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Pushes the arc cosine in radians as a double. An int argument is widened first, so acos(1)
    /// pushes 0.0.
    /// </summary>
    internal class AcosNode : zjhZ
    {
        public AcosNode(int _id)
            : base(_id)
        {
        }


        public AcosNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                // Math.Acos returns NaN for inputs outside -1 to 1, so acos(2.0) pushes NaN
                // instead of throwing.
                xyOQ.x4PQ.Push((double)Math.Acos((double)value1));
            }
            else if (value1 is int)
            {
                xyOQ.x4PQ.Push((double)Math.Acos((double)(int)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : acos :  arguments type must be double or int", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Arc sine in radians, with ints widened. asin(1) pushes about 1.5708 (pi/2), and inputs
    /// outside -1 to 1 give NaN.
    /// </summary>
    internal class AsinNode : zjhZ
    {
        public AsinNode(int _id)
            : base(_id)
        {
        }


        public AsinNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)Math.Asin((double)value1));
            }
            else if (value1 is int)
            {
                xyOQ.x4PQ.Push((double)Math.Asin((double)(int)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : asin :  arguments type must be double or int", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Arc tangent in radians of an int or double. atan(1) pushes about 0.7854 (pi/4).
    /// </summary>
    internal class AtanNode : zjhZ
    {
        public AtanNode(int _id)
            : base(_id)
        {
        }


        public AtanNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)Math.Atan((double)value1));
            }
            else if (value1 is int)
            {
                xyOQ.x4PQ.Push((double)Math.Atan((double)(int)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : atan :  arguments type must be double or int", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Takes two numeric children and pushes Math.Atan2 of them as a double.
    /// </summary>
    internal class Atan2Node : zjhZ
    {
        public Atan2Node(int _id)
            : base(_id)
        {
        }


        public Atan2Node(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // The second child is on top of the stack, so it is popped first into value2.
            Object value2 = xyOQ.x4PQ.Pop(); // Object
            Object value1 = xyOQ.x4PQ.Pop(); // Object

            double ox;
            double oy;

            if (value1 is double)
            {
                // Both operands are widened to double before the call, so an int 3 becomes 3.0.
                ox = (double)value1;
            }
            else if (value1 is int)
            {
                ox = (int)value1;
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : atan2 :  arguments type must be double or int", value1, ",", value2);
            }
            if (value2 is double)
            {
                oy = (double)value2;
            }
            else if (value2 is int)
            {
                oy = (int)value2;
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : atan2 :  arguments type must be double or int", value1, ",", value2);
            }

            // The first script argument goes into Math.Atan2's first (y) parameter and the second
            // into x. So atan2(1, 0) pushes about 1.5708.
            xyOQ.x4PQ.Push((double)System.Math.Atan2(ox, oy));
        }
    }

    /// <summary>
    /// Rounds a double up and pushes a double. Only double is accepted, so ceil(2) with an int
    /// literal throws while ceil(2.0) pushes 2.0.
    /// </summary>
    internal class CeilNode : zjhZ
    {
        public CeilNode(int _id)
            : base(_id)
        {
        }

        public CeilNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                // Ceiling moves toward positive infinity: 1.2 gives 2.0 and -1.2 gives -1.0.
                xyOQ.x4PQ.Push((double)System.Math.Ceiling((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : ceil :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Cosine of a double in radians. An int argument is rejected, unlike abs, acos, asin, atan and
    /// sqrt, which widen ints.
    /// </summary>
    internal class CosNode : zjhZ
    {
        public CosNode(int _id)
            : base(_id)
        {
        }


        public CosNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Cos((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : cos :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Pushes e raised to a double argument, so exp(1.0) gives about 2.71828. An int argument
    /// throws.
    /// </summary>
    internal class ExpNode : zjhZ
    {
        public ExpNode(int _id)
            : base(_id)
        {
        }

        public ExpNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Exp((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : exp :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Rounds a double down and pushes a double; ints are rejected.
    /// </summary>
    internal class FloorNode : zjhZ
    {
        public FloorNode(int _id)
            : base(_id)
        {
        }

        public FloorNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                // Floor moves toward negative infinity: -1.2 gives -2.0 and 1.8 gives 1.0.
                xyOQ.x4PQ.Push((double)System.Math.Floor((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : floor :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Natural logarithm of a double. Math.Log gives negative infinity for 0.0 and NaN for negative
    /// input, and neither case throws here.
    /// </summary>
    internal class LogNode : zjhZ
    {
        public LogNode(int _id)
            : base(_id)
        {
        }


        public LogNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Log((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : log :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Pushes the largest of two or more numeric children. The first child's type decides whether
    /// the scan and the result are int or double.
    /// </summary>
    internal class MaxNode : zjhZ
    {
        public MaxNode(int _id)
            : base(_id)
        {
        }


        public MaxNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            int i;

            // xxOQ.Length serves as the argument count. Fewer than two arguments throws before any
            // child is interpreted.
            if (this.xxOQ.Length < 2)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : max :  too small arguments.");
            }

            // Children are interpreted and popped one at a time, so each value is consumed before
            // the next child runs.
            JJTGetChild(0).Interpret();
            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is int)
            {
                int max = (int)value1;
                // The loop starts at 1 because child 0 was already taken as the starting maximum.
                for (i = 1; i < xxOQ.Length; i++)
                {
                    JJTGetChild(i).Interpret();
                    Object value = xyOQ.x4PQ.Pop(); // Object
                    if (value is int)
                    {
                        if (max < (int)value) max = (int)value;
                    }
                    else if (value is double)
                    {
                        // In the int branch a double is truncated toward zero before comparing and
                        // storing. So max(1, 2.7) gives int 2, and max(1, 0.5) stays 1.
                        if (max < (int)((double)value)) max = (int)((double)value);
                    }
                    else
                    {
                        throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : max :  arguments type must be int or double");
                    }
                }
                // The result stays an int even when later arguments were doubles.
                xyOQ.x4PQ.Push((int)max);
            }
            else if (value1 is double)
            {
                // In the double branch ints are widened, so max(1.5, 3) gives double 3.0.
                double max = (double)value1;
                for (i = 1; i < xxOQ.Length; i++)
                {
                    JJTGetChild(i).Interpret();
                    Object value = xyOQ.x4PQ.Pop(); // Object
                    if (value is int)
                    {
                        if (max < (int)value) max = (int)value;
                    }
                    else if (value is double)
                    {
                        if (max < (double)value) max = (double)value;
                    }
                    else
                    {
                        throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : max :  arguments type must be int or double");
                    }
                }
                xyOQ.x4PQ.Push((double)max);
            }
            else
            {
                // If the first argument is neither int nor double, this throws without
                // interpreting the remaining children.
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : max :  arguments type must be int or double");
            }
        }
    }

    /// <summary>
    /// Mirrors MaxNode: the same arity check and first-argument typing, but it pushes the smallest
    /// value.
    /// </summary>
    internal class MinNode : zjhZ
    {
        public MinNode(int _id)
            : base(_id)
        {
        }

        public MinNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            int i;

            if (this.xxOQ.Length < 2)
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : min :  too small arguments.");
            }

            JJTGetChild(0).Interpret();
            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is int)
            {
                int min = (int)value1;
                for (i = 1; i < xxOQ.Length; i++)
                {
                    JJTGetChild(i).Interpret();
                    Object value = xyOQ.x4PQ.Pop(); // Object
                    if (value is int)
                    {
                        if (min > (int)value) min = (int)value;
                    }
                    else if (value is double)
                    {
                        // Truncation toward zero applies here too. min(3, 2.9) gives int 2, and
                        // min(0, -0.5) stays 0 because -0.5 truncates to 0.
                        if (min > (int)((double)value)) min = (int)((double)value);
                    }
                    else
                    {
                        throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : min :  arguments type must be int or double");
                    }
                }
                xyOQ.x4PQ.Push(min);
            }
            else if (value1 is double)
            {
                // With a double first argument ints are widened, so min(2.5, 1) pushes 1.0.
                double min = (double)value1;
                for (i = 1; i < xxOQ.Length; i++)
                {
                    JJTGetChild(i).Interpret();
                    Object value = xyOQ.x4PQ.Pop(); // Object
                    if (value is int)
                    {
                        if (min > (int)value) min = (int)value;
                    }
                    else if (value is double)
                    {
                        if (min > (double)value) min = (double)value;
                    }
                    else
                    {
                        throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : min :  arguments type must be int or double");
                    }

                }
                xyOQ.x4PQ.Push((double)min);
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : min :  arguments type must be int or double");
            }
        }
    }

    /// <summary>
    /// Raises the first child's value to the power of the second and always pushes a double. Either
    /// operand may be int or double.
    /// </summary>
    internal class PowNode : zjhZ
    {
        public PowNode(int _id)
            : base(_id)
        {
        }

        public PowNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            JJTGetChild(1).Interpret();

            // The exponent was pushed last, so it is popped first.
            Object value2 = xyOQ.x4PQ.Pop(); // Object
            Object value1 = xyOQ.x4PQ.Pop(); // Object

            double ox;
            double oy;

            if (value1 is double)
            {
                ox = (double)value1;
            }
            else if (value1 is int)
            {
                ox = (int)value1;
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : pow :  arguments type must be double or int", value1, " ^ ", value2);
            }
            if (value2 is double)
            {
                oy = (double)value2;
            }
            else if (value2 is int)
            {
                oy = (int)value2;
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : pow :  arguments type must be double or int", value1, " ^ ", value2);
            }

            // pow(2, 10) widens both operands and pushes 1024.0. Math.Pow(0, -1) gives positive
            // infinity without throwing.
            xyOQ.x4PQ.Push((double)System.Math.Pow(ox, oy));
        }
    }

    /// <summary>
    /// Pushes a random double scaled by a single numeric argument.
    /// </summary>
    internal class RandomNode : zjhZ
    {
        public RandomNode(int _id)
            : base(_id)
        {
        }


        public RandomNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            Object value1 = xyOQ.x4PQ.Pop(); // Object

            double max = 0;
            if (value1 is int)
            {
                max = (int)value1;
            }
            else if (value1 is double)
            {
                max = (double)value1;
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : random :  arguments type must be double or int", value1, null, null);
            }

            Random rand = new Random();
            // NextDouble lies in [0, 1), so max 10 yields a value in [0, 10). A negative max
            // yields a value in (max, 0], and max 0 gives 0.0.
            xyOQ.x4PQ.Push((double)(rand.NextDouble() * max));
        }
    }

    /// <summary>
    /// Sine of a double in radians. sin(0.0) pushes 0.0, while an int argument such as sin(0) is
    /// rejected.
    /// </summary>
    internal class SinNode : zjhZ
    {
        public SinNode(int _id)
            : base(_id)
        {
        }


        public SinNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Sin((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : sin() must be have double argument", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Square root pushed as a double, with ints widened, so sqrt(9) pushes 3.0. A negative input
    /// gives NaN from Math.Sqrt.
    /// </summary>
    internal class SqrtNode : zjhZ
    {
        public SqrtNode(int _id)
            : base(_id)
        {
        }


        public SqrtNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }


        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Sqrt((double)value1));
            }
            else if (value1 is int)
            {
                xyOQ.x4PQ.Push((double)System.Math.Sqrt((double)(int)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : sqrt :  argument type must be float", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Tangent of a double in radians. tan(0.0) pushes 0.0, and int arguments throw.
    /// </summary>
    internal class TanNode : zjhZ
    {
        public TanNode(int _id)
            : base(_id)
        {
        }

        public TanNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();

            Object value1 = xyOQ.x4PQ.Pop(); // Object
            if (value1 is double)
            {
                xyOQ.x4PQ.Push((double)System.Math.Tan((double)value1));
            }
            else
            {
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : tan() must have double argument", value1, null, null);
            }
        }
    }

    /// <summary>
    /// Unary minus for one numeric child, keeping its type. -(5) pushes int -5 and -(2.5) pushes
    /// double -2.5.
    /// </summary>
    internal class NegateNode : zjhZ
    {
        public NegateNode(int _id)
            : base(_id)
        {
        }

        public NegateNode(ScriptParser _parser, int _id)
            : base(_parser, _id)
        {
        }

        public override void Interpret()
        {
            JJTGetChild(0).Interpret();
            Object s = xyOQ.x4PQ.Pop();

            if (s is int)
            {
                xyOQ.x4PQ.Push(((int)s * (-1)));
            }
            else if (s is double)
            {
                xyOQ.x4PQ.Push(((double)s * (-1)));
            }
            else
            {
                // Any other operand, including bool, string or null, throws with the operand as
                // the last detail argument.
                throw new zsjZ(xANQ, x1dQ, 2, "" + xyOQ.xpQ + " : operand must be one of integer or double for unary operator '-' :  ", null, " - ", s);
            }
        }
    }
}
