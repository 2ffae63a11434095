using System;

namespace TalraRo.CloudXplorer.Common.Plugins
{
	/// <summary>Marks a plug-in command class; nothing reads it.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ExtensionAttribute : Attribute
	{
	}
}
