using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	sealed class GeneratorDescriptionAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets parameters type.
		/// </summary>
		public Type ParametersType { get; set; }

		/// <summary>
		/// Gets or sets resource name.
		/// </summary>
		public string ResourceName { get; set; }

		/// <summary>
		/// Gets or sets generator GUID.
		/// </summary>
		public string Guid { get; set; }

		/// <summary>
		/// Gets generator name.
		/// </summary>
		public string GeneratorName {
			// Looks the display name up by ResourceName each time, so it follows the current
			// resource culture.
			get { return Properties.Resources.ResourceManager.GetString(ResourceName); }
		}
	}
}
