/*
 * Overlays a 16-bit value with its two bytes, b0 at the lowest address.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 8)]
internal struct Union1
{
	[FieldOffset(0)]
	public short a;

	[FieldOffset(0)]
	public short si;

	[FieldOffset(0)]
	public byte b0;

	[FieldOffset(1)]
	public byte b1;
}
