// Stand-in for the ImageGear imaging SDK: product and version facts, read from this assembly's own attributes.
using System;
using System.Reflection;

namespace ImageGear.Core
{
	public static class ImGearVersion
	{
		static readonly Assembly assembly = typeof(ImGearVersion).Assembly;

		public static string ProductName
		{
			get
			{
				AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
				return product != null ? product.Product : assembly.GetName().Name;
			}
		}

		/// <summary>The assembly version, e.g. "24.0.0.0".</summary>
		public static string VersionString { get { return assembly.GetName().Version.ToString(); } }

		public static string Copyright
		{
			get
			{
				AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
				return copyright != null ? copyright.Copyright : string.Empty;
			}
		}

		/// <summary>The major version; the assembly is named "ImageGear" + Major + ".Core".</summary>
		public static int Major { get { return assembly.GetName().Version.Major; } }
	}
}
