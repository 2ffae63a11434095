/*
 * Holds the fixed identifiers the package uses to register itself, its command sets, its tool
 * windows' persisted state and its hex editor factory and view. Each identifier is kept as a
 * string constant, and the four command-set identifiers that code compares against at runtime also
 * get a parsed Guid field. String constants can appear in attribute arguments, which a Guid field
 * cannot.
 */
using System;

namespace TalraRo.AzureXplorer
{
	static class GuidList
	{
		public const string guidAzureXplorerPkgString = "F50467A0-FAC8-11DE-A95C-79CA56D89593";
		public const string guidAzureXplorerCmdSetString = "562B0146-2B3A-4258-96C2-0FFDFD15f89E";
		public const string guidTableToolWindowCmdSetString = "2EDA92FD-8783-474E-BBF1-FFD74933EC8D";
		public const string guidBlobToolWindowCmdSetString = "C83DCDB2-4A78-442A-8D1B-F9118E4F9EDB"; 
		public const string guidQueueToolWindowCmdSetString = "D06C3952-BF20-401C-ABC4-FB01DF6CB546";
		public const string guidLogViewerToolWindowCmdSetString = "86BE04E7-C30D-4CD0-B951-51AD74AA667A";
		public const string guidHexEditorWindowFactoryString = "B62B8DFD-F5D8-4779-96F5-C67149C4BBD5";
		public const string guidHexEditorWindowLogicalViewString = "37529886-39A6-4020-BB2C-D6AD01AA92DE";
		
		/// <summary>
		/// Persistence identifiers are separate from command-set identifiers, and several windows
		/// here have one but not the other.
		/// </summary>
		public const string guidMainToolWindowPersistanceString = "5A7E431A-5291-4AED-ABF3-AB496B76F46E";
		public const string guidTableToolWindowPersistanceString = "3415E6C9-AB73-4145-9EFC-9F425F68C525";
		public const string guidBlobToolWindowPersistanceString = "68BB1A37-D36D-47C8-88A5-222ABC7160EE";
		public const string guidQueueToolWindowPersistanceString = "1BA02E99-972C-4448-9D9C-1A0474A9F6C4";
		public const string guidHostedServiceToolWindowPersistanceString = "153759E7-4EF0-4558-ABAB-CCA874D61591";
		public const string guidHexEditorWindowPersistanceString = "8B7024D7-BFC1-4385-B129-7CA099819F39";
		public const string guidLogViewerToolWindowPersistanceString = "C02355DC-B0F8-45DE-A6DF-2391FA46EFFA";

	    /// <summary>
	    /// These fields are parsed once, when the class is initialized, from the matching string
	    /// constants; a malformed string would make the first access throw a
	    /// TypeInitializationException.
	    /// </summary>
	    public static readonly Guid guidAzureXplorerCmdSet=new Guid(guidAzureXplorerCmdSetString);
        public static readonly Guid guidTableToolWindowCmdSet=new Guid(guidTableToolWindowCmdSetString);
        public static readonly Guid guidBlobToolWindowCmdSet = new Guid(guidBlobToolWindowCmdSetString);
        public static readonly Guid guidQueueToolWindowCmdSet = new Guid(guidQueueToolWindowCmdSetString);
        public static readonly Guid guidLogViewerToolWindowCmdSet = new Guid(guidLogViewerToolWindowCmdSetString);
	};
}
