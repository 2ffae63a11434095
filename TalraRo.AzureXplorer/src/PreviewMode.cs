/*
 * Three display modes, Hex, Text and Image, with implicit values 0, 1 and 2.
 */
namespace TalraRo.AzureXplorer
{
	enum PreviewMode
	{
		Hex,
		Text,
		Image
	}
}
