/*
 * Mirrors the Win32 SYSTEM_INFO structure with sequential layout, so native code can fill it.
 * Field order and sizes must stay exactly as declared.
 */
using System;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Information about the current computer system.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SYSTEM_INFO
	{
		internal short wProcessorArchitecture;
		internal short wReserved;
		internal int dwPageSize;
		internal IntPtr lpMinimumApplicationAddress;
		internal IntPtr lpMaximumApplicationAddress;
		/// <summary>
		/// Pointer-sized to match the native DWORD_PTR mask, so it widens in 64-bit processes.
		/// </summary>
		internal IntPtr dwActiveProcessorMask;
		internal int dwNumberOfProcessors;
		internal int dwProcessorType;
		internal int dwAllocationGranularity;
		internal short wProcessorLevel;
		internal short wProcessorRevision;
	}
}
