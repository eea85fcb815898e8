using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("QuaneVelUpDownload")]
[assembly: AssemblyDescription("")]

// Default debugging options
#if DEBUG
[assembly: AssemblyDefaultAlias("QuaneVelUpDownload_DEBUG")]
#else
[assembly: AssemblyDefaultAlias("QuaneVelUpDownload")]
#endif
