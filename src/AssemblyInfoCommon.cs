using System;
using System.Reflection;
using System.Security;

[assembly: AssemblyProduct("ZalroVel")]
// These attributes identify the organization.
[assembly: AssemblyCompany("Garnoren Pty Ltd")]
[assembly: AssemblyCopyright("Copyright © ZalroVel 2016")]
[assembly: AssemblyTrademark("ZalroVel")]

// Set version information.
[assembly: AssemblyVersion("1.3.4.6")]
[assembly: AssemblyFileVersion("1.3.4.4")]
[assembly: AssemblyInformationalVersion("1.2.2.0")]
// Set CLI.
[assembly: CLSCompliant(false)]
