/// <summary>
/// Holds named integer constants in numbered groups, each group a run of small values that other
/// code reads by name. The class has no methods or state of its own: const fields are static and
/// fixed when the assembly is built. Because the class is internal, only code in the same assembly
/// can refer to these names, so rebuilding that assembly updates every use after a value changes.
/// </summary>
internal class ServerConstants {
    /// <summary>
    /// Group01 has a single member, with the value 1.
    /// </summary>
    public const int Group01Value1 = 1;
    /// <summary>
    /// Group02 holds 0 and then 1, 2, 4, 8 and 16, each with exactly one bit set and no two sharing
    /// a bit, so an OR of any subset is unique: 2 | 8 gives 10, and 10 &amp; 8 is nonzero while 10
    /// &amp; 4 is zero. The value 0 has no bits, so OR-ing it in changes nothing and an &amp; test
    /// against it always yields 0.
    /// </summary>
    public const int Group02Value0 = 0;
    public const int Group02Value1 = 1;
    public const int Group02Value2 = 2;
    public const int Group02Value4 = 4;
    public const int Group02Value8 = 8;
    public const int Group02Value16 = 16;
    /// <summary>
    /// Group03 holds only 0 and 1, and like Group02 starts at 0, whereas every later group starts
    /// at 1. A zero-initialised int therefore equals a member of Group02 or Group03 but of no group
    /// from Group04 on.
    /// </summary>
    public const int Group03Value0 = 0;
    public const int Group03Value1 = 1;
    public const int Group04Value1 = 1;
    /// <summary>
    /// Group04 defines only 1 and 6; the values 2 to 5 have no name in this group.
    /// </summary>
    public const int Group04Value6 = 6;
    public const int Group05Value1 = 1;
    public const int Group05Value2 = 2;
    public const int Group05Value3 = 3;
    public const int Group05Value4 = 4;
    public const int Group06Value1 = 1;
    public const int Group06Value2 = 2;
    public const int Group06Value3 = 3;
    public const int Group07Value1 = 1;
    public const int Group07Value2 = 2;
    public const int Group07Value3 = 3;
    public const int Group07Value4 = 4;
    /// <summary>
    /// Group08 runs from 1 to 14 with no gaps, fourteen members in all.
    /// </summary>
    public const int Group08Value1 = 1;
    public const int Group08Value2 = 2;
    public const int Group08Value3 = 3;
    public const int Group08Value4 = 4;
    public const int Group08Value5 = 5;
    public const int Group08Value6 = 6;
    public const int Group08Value7 = 7;
    public const int Group08Value8 = 8;
    public const int Group08Value9 = 9;
    public const int Group08Value10 = 10;
    public const int Group08Value11 = 11;
    public const int Group08Value12 = 12;
    public const int Group08Value13 = 13;
    public const int Group08Value14 = 14;
    /// <summary>
    /// Numbers recur from group to group: Group09Value3 and Group10Value3 are both 3. Since every
    /// constant is a plain int, passing one group's constant where another's is meant compiles
    /// without complaint and cannot be told apart at run time.
    /// </summary>
    public const int Group09Value1 = 1;
    public const int Group09Value2 = 2;
    public const int Group09Value3 = 3;
    public const int Group09Value4 = 4;
    public const int Group09Value5 = 5;
    public const int Group09Value6 = 6;
    public const int Group10Value1 = 1;
    public const int Group10Value2 = 2;
    public const int Group10Value3 = 3;
    public const int Group10Value4 = 4;
    public const int Group10Value5 = 5;
    public const int Group10Value6 = 6;
    public const int Group10Value7 = 7;
    public const int Group10Value8 = 8;
    public const int Group10Value9 = 9;
    public const int Group11Value1 = 1;
    public const int Group11Value2 = 2;
    public const int Group12Value1 = 1;
    public const int Group12Value2 = 2;
    public const int Group12Value3 = 3;
    public const int Group12Value4 = 4;
    public const int Group12Value5 = 5;
    public const int Group13Value1 = 1;
    public const int Group13Value2 = 2;
    public const int Group13Value3 = 3;
    public const int Group13Value4 = 4;
    public const int Group14Value1 = 1;
    public const int Group14Value2 = 2;
    public const int Group14Value3 = 3;
    public const int Group14Value4 = 4;
    public const int Group14Value5 = 5;
    public const int Group14Value6 = 6;
    public const int Group15Value1 = 1;
    public const int Group15Value2 = 2;
    public const int Group15Value3 = 3;
    public const int Group15Value4 = 4;
    public const int Group15Value5 = 5;
    public const int Group16Value1 = 1;
    public const int Group16Value2 = 2;
    public const int Group16Value3 = 3;
    public const int Group16Value4 = 4;
    public const int Group16Value5 = 5;
    public const int Group16Value6 = 6;
    public const int Group16Value7 = 7;
    public const int Group16Value8 = 8;
    public const int Group16Value9 = 9;
    public const int Group17Value1 = 1;
    public const int Group17Value2 = 2;
    public const int Group17Value3 = 3;
    public const int Group18Value1 = 1;
    public const int Group18Value2 = 2;
    public const int Group19Value1 = 1;
    public const int Group19Value2 = 2;
    public const int Group19Value3 = 3;
    public const int Group20Value1 = 1;
    public const int Group20Value2 = 2;
    public const int Group20Value3 = 3;
    public const int Group20Value4 = 4;
    public const int Group20Value5 = 5;
    public const int Group21Value1 = 1;
    public const int Group21Value2 = 2;
    public const int Group21Value3 = 3;
    public const int Group22Value1 = 1;
    public const int Group22Value2 = 2;
    public const int Group22Value3 = 3;
    public const int Group23Value1 = 1;
    public const int Group23Value2 = 2;
    public const int Group23Value3 = 3;
    /// <summary>
    /// Group24 runs from 1 to 11 with no gaps.
    /// </summary>
    public const int Group24Value1 = 1;
    public const int Group24Value2 = 2;
    public const int Group24Value3 = 3;
    public const int Group24Value4 = 4;
    public const int Group24Value5 = 5;
    public const int Group24Value6 = 6;
    public const int Group24Value7 = 7;
    public const int Group24Value8 = 8;
    public const int Group24Value9 = 9;
    public const int Group24Value10 = 10;
    public const int Group24Value11 = 11;
    public const int Group25Value1 = 1;
    public const int Group25Value2 = 2;
    public const int Group26Value1 = 1;
    public const int Group26Value2 = 2;
    public const int Group26Value3 = 3;
    public const int Group27Value1 = 1;
    public const int Group27Value2 = 2;
    /// <summary>
    /// Group28 runs from 1 to 14, the same span as Group08, so any value from 1 to 14 matches a
    /// member of both groups.
    /// </summary>
    public const int Group28Value1 = 1;
    public const int Group28Value2 = 2;
    public const int Group28Value3 = 3;
    public const int Group28Value4 = 4;
    public const int Group28Value5 = 5;
    public const int Group28Value6 = 6;
    public const int Group28Value7 = 7;
    public const int Group28Value8 = 8;
    public const int Group28Value9 = 9;
    public const int Group28Value10 = 10;
    public const int Group28Value11 = 11;
    public const int Group28Value12 = 12;
    public const int Group28Value13 = 13;
    public const int Group28Value14 = 14;
    public const int Group29Value1 = 1;
    public const int Group29Value2 = 2;
    public const int Group29Value3 = 3;
    public const int Group29Value4 = 4;
    public const int Group29Value5 = 5;
    public const int Group30Value1 = 1;
    public const int Group30Value2 = 2;
    public const int Group30Value3 = 3;
    public const int Group30Value4 = 4;
    public const int Group31Value1 = 1;
    public const int Group31Value2 = 2;
    public const int Group32Value1 = 1;
    public const int Group32Value2 = 2;
    public const int Group32Value3 = 3;
    public const int Group32Value4 = 4;
    public const int Group33Value1 = 1;
    public const int Group33Value2 = 2;
    public const int Group33Value3 = 3;
    public const int Group34Value1 = 1;
    public const int Group34Value2 = 2;
    /// <summary>
    /// Group35 is the last group. A new member should take a number not yet used in its own group,
    /// or the two names would compare equal in any test against either.
    /// </summary>
    public const int Group35Value1 = 1;
    public const int Group35Value2 = 2;
    /// <summary>
    /// The constructor is empty and sets no state. Const members are read through the type name, so
    /// creating an instance gives no extra access to them.
    /// </summary>
    public ServerConstants() {
    }
}
