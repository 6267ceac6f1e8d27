/*
 * Declares four fixed string tokens as compile-time constants for internal use.
 */
namespace ServiceKeys{using System;
internal sealed class ReservedTokens
{internal const string
Token1="xhLQ";internal const string
Token2="xiLQ";internal const string
Token3="xjLQ";internal const string
Token4="xkLQ";}}
