[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("comjaltalindb")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]
[assembly: oz.version.MajorVersion("8")]
[assembly: oz.version.MinorVersion("0")]
