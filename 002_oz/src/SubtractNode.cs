/*
 * Subtracts the second child's value from the first's and pushes the difference, choosing the
 * result type from the operand types. Int with int stays int, any double makes the result double,
 * and a bool counts as 1 or 0 against a number. Two bools, any string, or any other type raise an
 * Error.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class SubtractNode : zjhZ
{
    public SubtractNode(int id) : base(id)
    {
    }
    public SubtractNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        // The right operand was pushed last, so it is popped first.
        object right = xyOQ.x4PQ.Pop();
        object left = xyOQ.x4PQ.Pop();
        if (left is int)
        {
            if (right is int)
            {
                xyOQ.x4PQ.Push((int)left - (int)right);
                return;
            }
            if (right is double)
            {
                xyOQ.x4PQ.Push((int)left - (double)right);
                return;
            }
            if (right is bool)
            {
                // A bool operand becomes 1 or 0, so 7 - true gives 6 and true - 2.5 gives -1.5.
                xyOQ.x4PQ.Push((int)left - ((bool)right ? 1 : 0));
                return;
            }
            if (right is string)
            {
                throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction with string! ", right, " - ", left);
            }
        }
        else if (left is double)
        {
            if (right is int)
            {
                xyOQ.x4PQ.Push((double)left - (int)right);
                return;
            }
            if (right is double)
            {
                xyOQ.x4PQ.Push((double)left - (double)right);
                return;
            }
            if (right is bool)
            {
                xyOQ.x4PQ.Push((double)left - ((bool)right ? 1.0 : 0.0));
                return;
            }
            if (right is string)
            {
                throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction with string! ", right, " - ", left);
            }
        }
        else if (left is bool)
        {
            if (right is int)
            {
                xyOQ.x4PQ.Push(((bool)left ? 1 : 0) - (int)right);
                return;
            }
            if (right is double)
            {
                xyOQ.x4PQ.Push(((bool)left ? 1.0 : 0.0) - (double)right);
                return;
            }
            // A bool can only be paired with a number; two bools are refused rather than
            // converted.
            if (right is bool)
            {
                throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction between boolean type :  ", right, " - ", left);
            }
            if (right is string)
            {
                throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction with string type :  ", right, " - ", left);
            }
        }
        else if (left is string)
        {
            throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction with string type :  ", left, " - ", right);
        }
        // Reached by any pair that no branch above returns on, such as null or an unlisted type on
        // either side.
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substraction invalid type : ", left, " - ", right);
    }
}
