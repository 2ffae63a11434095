namespace TalraRo.CloudXplorer.Common.Properties
{
	using System.Globalization;
	using System.Resources;

	/// <summary>The strings of Common, from Resources.resx.</summary>
	internal static class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager =>
			resourceManager ?? (resourceManager = new ResourceManager("TalraRo.CloudXplorer.Common.Properties.Resources", typeof(Resources).Assembly));

		internal static CultureInfo Culture { get; set; }

		internal static string Bytes => ResourceManager.GetString("Bytes", Culture);

		internal static string KB => ResourceManager.GetString("KB", Culture);

		internal static string MB => ResourceManager.GetString("MB", Culture);

		internal static string GB => ResourceManager.GetString("GB", Culture);
	}
}
