// Stand-in for Beebyte Obfuscator's Skip attribute (written [Skip] or [SkipAttribute]): it only
// marks what the obfuscator leaves alone, so here it is a plain attribute.
using System;

namespace Beebyte.Obfuscator
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public class SkipAttribute : Attribute
	{
	}
}
