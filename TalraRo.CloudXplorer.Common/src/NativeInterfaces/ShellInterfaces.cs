using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common.NativeInterfaces
{
	/// <summary>The shell's asynchronous data-transfer interface of a drag data object.</summary>
	[ComImport]
	[Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAsyncOperation
	{
		void SetAsyncMode([In] int fDoOpAsync);

		void GetAsyncMode([Out] out int pfIsOpAsync);

		void StartOperation([In] IntPtr pbcReserved);

		void InOperation([Out] out int pfInAsyncOp);

		void EndOperation([In] int hResult, [In] IntPtr pbcReserved, [In] DragDropEffects dwEffects);
	}

	[ComImport]
	[Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellItem
	{
		void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

		void GetParent(out IShellItem ppsi);

		void GetDisplayName(uint sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);

		void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);

		void Compare(IShellItem psi, uint hint, out int piOrder);
	}

	[ComImport]
	[Guid("b63ea76d-1f85-456f-a19c-48159efa858b")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellItemArray
	{
		void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppvOut);

		void GetPropertyStore(int flags, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

		void GetPropertyDescriptionList(IntPtr keyType, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

		void GetAttributes(int dwAttribFlags, uint sfgaoMask, out uint psfgaoAttribs);

		void GetCount(out int pdwNumItems);

		void GetItemAt(int dwIndex, out IShellItem ppsi);

		void EnumItems(out IntPtr ppenumShellItems);
	}
}
