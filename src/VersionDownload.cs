using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Version of QuaneVel 
[assembly: AssemblyVersion(QuaneVel.PWVersion.CVERSION)]
#if DEBUG
[assembly: AssemblyInformationalVersion(QuaneVel.PWVersion.CVERSION + " Debug")]
#else
[assembly: AssemblyInformationalVersion(QuaneVel.PWVersion.CVERSION)]
#endif

[assembly: AssemblyCompany(QuaneVel.PWVersion.CCOMPANY)]
[assembly: AssemblyProduct(QuaneVel.PWVersion.CPRODUCT)]
[assembly: AssemblyCopyright(QuaneVel.PWVersion.CCOPYRIGHT)]
