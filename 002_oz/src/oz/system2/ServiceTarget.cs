/*
 * Bit flags naming service targets; None is 0, and All combines Application (1) and Report (2)
 * into 3.
 */
using System;

namespace oz.system2 {
    [System.Flags()]
    [oz.util.DenyObfuscation]
    enum ServiceTarget {
        All         = Application | Report,
        None        = 0,
        Application = 1,
        Report      = 2,
    }
}
