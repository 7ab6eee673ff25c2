/*
 * Serializable records for bundles and packages; a bundle's package is the text before the first
 * slash in its name, and a bundle changes when its version, md5 or size differ from another's.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Lanroto
{
	[Serializable]
	[Obfuscation(Exclude = true)]
	public class BundleInfo
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BundleInfo()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateWith(BundleInfo other)
		{
			// Copies every field except name, so callers must match bundles by name first; deps
			// ends up sharing the same array, not a copy.
			this.md5 = other.md5;
			this.size = other.size;
			this.version = other.version;
			this.deps = other.deps;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getPackageName()
		{
			// Example: "ui/main" gives "ui"; a name with no slash makes IndexOf return -1 and
			// Substring throw.
			return this.name.Substring(0, this.name.IndexOf('/'));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldUpdateWith(BundleInfo other)
		{
			return this.version != other.version || this.md5 != other.md5 || this.size != other.size;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isExtraBundle(string extraBundleNamePrefix)
		{
			return this.name.StartsWith(extraBundleNamePrefix);
		}

		public string name;

		public string md5;

		public uint size;

		public string version;

		public string[] deps;
	}

	[Serializable]
	[Obfuscation(Exclude = true)]
	public class PackageInfo
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isExtraPackage(string extraBundleNamePrefix)
		{
			return this.name.StartsWith(extraBundleNamePrefix);
		}

		public string name;

		public string version;

		public uint size;
	}
}
