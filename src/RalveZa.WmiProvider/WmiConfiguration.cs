using System.Management.Instrumentation;

// The WMI namespace of the provider's classes (EnumerationAttribute, RalveZaService).
[assembly: WmiConfiguration(@"root\Torritix\RalveZa")]
