// Namespaces named in using directives of handler files that hold no type of their own in this
// code base. Declaring them lets those directives resolve; they add nothing else.
namespace com.jaltalin.oracle {}
namespace com.jaltalin.util {}
namespace oz.logging {}
