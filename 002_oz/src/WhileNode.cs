/*
 * Runs a loop in which the first child is evaluated and popped before every pass, and the second
 * child runs while that value is true.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class WhileNode : zjhZ
{
    public WhileNode(int id) : base(id)
    {
    }
    public WhileNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        while (true)
        {
            JJTGetChild(0).Interpret();
            object condition = xyOQ.x4PQ.Pop();
            if (!(condition is bool))
            {
                // A condition that is not a bool leaves the loop and raises an Error, while false
                // returns normally, so the body may run zero times.
                break;
            }
            if (!(bool)condition)
            {
                return;
            }
            JJTGetChild(1).Interpret();
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : whlie(expr) -> 'expr' must be boolean type");
    }
}
