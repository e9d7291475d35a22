// Replaces the Asphalt mod kit: the attributes a plug-in puts on its class and its storages.
using System;

namespace Asphalt
{
	/// <summary>Marks the plug-in class; the name is the folder under Mods/ that holds its files.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AsphaltPluginAttribute : Attribute
	{
		public string ModName { get; }

		public AsphaltPluginAttribute(string name = null)
		{
			ModName = name;
		}
	}

	/// <summary>The loader fills static properties that carry this attribute.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
	}
}

namespace Asphalt.Storeable
{
	public static class Storeable
	{
		/// <summary>Path of the storage below Mods/&lt;plug-in&gt;/, without ".json".</summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		public class StorageLocationAttribute : Attribute
		{
			public string Location { get; }

			public StorageLocationAttribute(string location)
			{
				Location = location;
			}
		}

		/// <summary>Name of the plug-in's static method that returns the storage's KeyDefaultValue[].</summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		public class DefaultValuesAttribute : Attribute
		{
			public string MethodName { get; }

			public DefaultValuesAttribute(string methodName)
			{
				MethodName = methodName;
			}
		}
	}
}
